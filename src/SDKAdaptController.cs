/*
 * Connects the game to the Android activity in two directions. Outgoing calls fetch the current
 * activity from UnityPlayer and call a Java method of the same name with one string argument.
 * SDKVideoBack takes a finished-video type string and passes it to the controller that grants that
 * reward. Awake stores the component in a static field, so SDKVideoShow and SDKVideoBack are
 * reached through that field only after Awake has run.
 */
using JalraTra.Core.Common;
using UnityEngine;
using UnityEngine.UI;

public class SDKAdaptController : MonoBehaviour {
    /// <summary>
    /// Set in Awake; if several components exist, the last one to wake replaces the earlier ones.
    /// </summary>
    public static SDKAdaptController instance;
    private void Awake() {
        instance = this;
    }

    public void SDKVideoShow(string type) {
        try {
            // The using blocks release the Java class and activity references after each call. Any
            // exception is only logged, so the caller is never told the call failed.
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
                    jo.Call("SDKVideoShow", type);
                }
            }
        } catch (System.Exception e) {
            Debug.Log(e.ToString());
        }
    }

    /// <summary>
    /// 视频播放结束回调
    /// </summary>
    /// <param name="type">广告类型</param>
    public void SDKVideoBack(string type) {
        // Matching is exact and case-sensitive, so "DoubleCoin_Store" and "DoubleCoin_Over" reach
        // different handlers. An unknown type falls to default and is ignored.
        switch (type) {
            case "DoubleCoin_Store":
                // This case uses ProductItem's static instance rather than a Singleton, so that
                // object must already exist or the call throws.
                ProductItem.instance.SDKVideoBackDoubleCoin();
                break;
            case "DoubleCoin_Over":
                Singleton<ScoreScreenController>.Instance.SDKVideoBackDoubleCoin();
                break;
            case "DisCount":
                //添加折扣按钮视频播放成功
                BuySinglePopup.instance.SDKVideoBackDiscount();
                break;
            case "DayLive":
                //每日挑战生命回调
                Singleton<DailyChallengeController>.Instance.SDKVideoBackDayLive();
                break;
            case "CommonLive":
                //生命回调
                Singleton<ExtraLifeController>.Instance.SDKVideoBackLive();
                break;
            case "AwardCoin":
                //添加奖励金币
                Singleton<StoreController>.Instance.SDKVideoBack100Cion();
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// 显示banner
    /// </summary>
    /// <param name="message"></param>
    public static void BannerOperation(string message) {
        try {
            // Static, so it needs no component instance; the message is passed to the activity
            // method unchanged.
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
                    jo.Call("BannerOperation", message);
                }
            }
        } catch (System.Exception e) {
            Debug.Log(e.ToString());
        }
    }
    /// <summary>
    /// 退出游戏
    /// </summary>
    /// <param name="message"></param>
    public static void ExitGame(string message) {
        try {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
                    jo.Call("ExitGame", message);
                }
            }
        } catch (System.Exception e) {
            Debug.Log(e.ToString());
        }
    }
    /// <summary>
    /// Mark链接
    /// </summary>
    /// <param name="message"></param>
    public static void WWWJumpURL(string message) {
        try {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
                    jo.Call("WWWJumpURL", message);
                }
            }
        } catch (System.Exception e) {
            Debug.Log(e.ToString());
        }
    }

}
