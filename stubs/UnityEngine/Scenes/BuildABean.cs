// Part of the scene table stand-in (SceneTable.cs): what the BuildABean scene holds beyond its
// blanks: the controller tagged GameController (the editor's pages find it by that tag), the
// editor's two characters, the attire list with its templates (prefabs) in the scroll content, the
// part tabs (the body and hair tabs each open a colour set), the two buy popups, each on its own
// popup view with its buttons inside, and the buttons' calls.
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static partial class SceneTable
    {
        static void BuildABeanScreen(BuildABeanController c)
        {
            c.gameObject.tag = "GameController";
            c.UICamera = InScene<Camera>(c).First(cam => cam.CompareTag("UICamera"));
            c.RecordingOverlay.SetActive(false);

            BeanEditorController editor = c.BeanEditor;
            BeanDrop(editor, editor.Characters[0]);
            editor.Characters = new[] { Child<BeanAppearance>(editor, "Character 1"), Child<BeanAppearance>(editor, "Character 2") };
            foreach (BeanAppearance bean in editor.Characters) bean.CurrentIdleName = "Idle";

            // The list and the tabs are the scene's own (a blank takes the store's in Persistent).
            BeanDrop(c, c.ElementSpawner);
            BeanDrop(c, c.PartTabController);
            BeanPartDataElementSpawner spawner = c.ElementSpawner = Child<BeanPartDataElementSpawner>(c, "Attire List");
            BeanDrop(spawner, spawner.ContainerTemplate);
            BeanDrop(spawner, spawner.Template);
            BeanDrop(spawner, spawner.ContentParent);
            spawner.ContainerTemplate = BeanTemplate<BeanPartDataContainer>("Attire Container");
            spawner.Template = BeanTemplate<BeanPartDataElement>("Attire Element");
            spawner.ContentParent = c.AttireScrollRect.content;

            ColorSet skin = BeanColors(c, "Skin"), hair = BeanColors(c, "Hair");
            TabController tabs = c.PartTabController = Child<TabController>(c, "Part Tabs");
            foreach (Transform blank in tabs.transform._Children.ToList()) Object.DestroyImmediate(blank.gameObject);
            tabs.Pages = new[]
            {
                BeanTab(tabs, "Body", skin, BeanPartData.Type.Body_Type),
                BeanTab(tabs, "Hair", hair, BeanPartData.Type.Hair, BeanPartData.Type.Facial_Hair),
                BeanTab(tabs, "Face", null, BeanPartData.Type.Eyes, BeanPartData.Type.Mouth, BeanPartData.Type.Face_Accessories, BeanPartData.Type.Neck_Accessories),
                BeanTab(tabs, "Death", null, BeanPartData.Type.Death_Animation),
            };
            tabs.DefaultPage = tabs.Pages[0];

            BeanPopup(c.BuySingle, c.BuySingle.HandleBuyButtonClick, c.BuySingle.HandleBackButtonClick, c.BuySingle.HandleRemoveButtonClick);
            c.ShowVideoButton.transform.SetParent(c.BuySingle.transform, false);
            BeanButton(c.ShowVideoButton, c.BuySingle.ShowVideoDiscount);
            BeanPopup(c.BuyMultiple, c.BuyMultiple.HandleBuyButtonClick, c.BuyMultiple.HandleBackButtonClick, c.BuyMultiple.HandleRemoveButtonClick);
            ((GameObject)Get(c.BuyMultiple, "_RemoveButtonPrefab")).AddComponent<BuyMultipleButton>();

            BeanButton(c.DoneButton.gameObject, c.HandleDoneButtonClick);
            BeanButton(c.BuyButton.gameObject, c.HandleBuyButtonClick);
            BeanButton(c.BackButton.gameObject, c.HandleBackButtonClick);
            BeanButton(c.CreateStickerButton.gameObject, c.HandleCreateStickerButtonClick);
            BeanButton(c.PlayButton, c.HandlePlayPressed);
            BeanButton(c.GetMoneyButton, c.HandleGetMoneyClicked);
        }

        /// <summary>A prefab (an object outside the scene) holding the component, which the game copies.</summary>
        static T BeanTemplate<T>(string name) where T : Component
        {
            T c = new GameObject(name, null).AddComponent<T>();
            AddCompanions(c);
            return c;
        }

        /// <summary>Removes a blank made as the owner's child for a field that the scene sets otherwise.</summary>
        static void BeanDrop(Component owner, Component blank)
        {
            if (blank != null && blank.transform.parent == owner.transform) Object.DestroyImmediate(blank.gameObject);
        }

        static void BeanButton(GameObject go, UnityAction call)
        {
            (go.GetComponent<UI.Button>() ?? go.AddComponent<UI.Button>()).onClick.AddListener(call);
        }

        /// <summary>A colour set under the controller's ColorSets, with its swatch prefab.</summary>
        static ColorSet BeanColors(BuildABeanController c, string colorName)
        {
            ColorSet set = Child<ColorSet>(c.ColorSets.transform, colorName);
            BeanDrop(set, set.ColorTemplate);
            set.ColorName = colorName;
            set.ColorTemplate = BeanTemplate<ColorButton>("Color Button");
            return set;
        }

        /// <summary>A tab: the part types it lists, the set it opens, its on and off images, and a button that selects it.</summary>
        static TabPage BeanTab(TabController tabs, string name, ExtraSet extraSet, params BeanPartData.Type[] types)
        {
            TabPage page = Child<TabPage>(tabs, name);
            foreach (Transform blank in page.transform._Children.ToList()) Object.DestroyImmediate(blank.gameObject);
            page.PartType = types;
            page.ExtraSet = extraSet;
            page.SelectedContent = new[] { new GameObject("On", page.gameObject.scene.Data) };
            page.UnselectedContent = new[] { new GameObject("Off", page.gameObject.scene.Data) };
            page.SelectedContent[0].transform.SetParent(page.transform, false);
            page.UnselectedContent[0].transform.SetParent(page.transform, false);
            BeanButton(page.gameObject, () => tabs.SelectPage(page));
            return page;
        }

        /// <summary>A popup on a view of its own (the blank view would be shared by both popups), with its buttons' calls.</summary>
        static void BeanPopup(MonoBehaviour popup, UnityAction buy, UnityAction back, UnityAction remove)
        {
            BeanDrop(popup, (PopupView)Get(popup, "_PopupView"));
            Set(popup, "_PopupView", popup.gameObject.AddComponent<PopupView>());
            BeanButton((GameObject)Get(popup, "_BuyButton"), buy);
            BeanButton((GameObject)Get(popup, "_BackButton"), back);
            BeanButton((GameObject)Get(popup, "_RemoveButton"), remove);
        }
    }
}
