/*
 * One slot in the quest detail panel. InitializeSlot writes a text, skipped when no Text component
 * is assigned, and sets the image to the sprite that DataBaseManager resolves from a name. Despawn
 * returns the object to the SmartPool singleton.
 */
using UnityEngine;
using UnityEngine.UI;
using GameItems;

public class QuestInfoSlot : MonoBehaviour
{
    public static BaseSlot lastCraft;

    private int count;
    [SerializeField]
    private Image _image;
    [SerializeField]
    private Text _countText;
    private string _spriteName;

    public void InitializeSlot(string reward ,string spriteName)
    {
        _spriteName = spriteName;
        if (_countText != null)
        {
            _countText.text = reward;
        }
        _image.sprite = DataBaseManager.ToSprite(spriteName);
    }

    public void SetActive()
    {
        var id = DataBaseManager.NameToId(_spriteName);
    }

    public void Despawn()
    {
        AutoSingletonMonoBehaviour<SmartPool>.Instance.Despawn(gameObject);
    }
}
