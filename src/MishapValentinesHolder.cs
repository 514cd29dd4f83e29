/*
 * Marks a drop target for one chocolate category. Its Sprite and Mask children start hidden, and
 * SetVisible fills them with a matching chocolate's sprites and flags the holder active. The
 * cutscenes read that flag to show filled slots.
 */
using JalraTra.Core.Common;
using UnityEngine;

public class MishapValentinesHolder : MonoBehaviour
{
    public MishapValentinesController Controller;
    public MishapValentinesTypes.ChocolateCategory _Category;

    private SpriteRenderer _Sprite;
    private SpriteRenderer _Mask;

    private bool _IsActive;

    public bool IsActive => _IsActive;

    public MishapValentinesTypes.ChocolateCategory Category => _Category;

    public SpriteRenderer Sprite => _Sprite;

    void Start()
    {
        _Sprite = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        _Mask = transform.Find("Mask").GetComponent<SpriteRenderer>();
        _Sprite.gameObject.SetActive(false);
        _Mask.gameObject.SetActive(false);
    }

    /// <summary>
    /// Ignores null or a chocolate of a different category; Start must have run first, since it
    /// assigns the renderers.
    /// </summary>
    public void SetVisible(MishapValentinesChocolate chocolate)
    {
        if (chocolate != null && chocolate.Category == _Category)
        {
            var sprite = chocolate.ChocolateSprite;
            var mask = chocolate.ChocolateMask;
            _Sprite.sprite = sprite;
            _Mask.sprite = mask;
            _Sprite.gameObject.SetActive(true);
            _Mask.gameObject.SetActive(true);
            _IsActive = true;
        }
    }
}
