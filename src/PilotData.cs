/*
 * Holds a pilot's key, name and portrait sprite; the constructor loads the sprite once and the
 * properties only read the stored values.
 */
using UnityEngine;

public class PilotData
{
    public PilotData(string key, string name,
        string path, string multispr = "")
    {
        this._key = key;
        this._name = name;
        // Prefixed with the pilot bitmap folder before the sprite is loaded.
        this._imgPath = "Bitmap/pilot/" + path;
        this._sprite = Util.GetSprite(_imgPath, multispr);
    }

    private string _key;
    private string _name;
    private string _imgPath;
    private Sprite _sprite;

    public string Key { get { return _key; } }
    public string Name { get { return _name; } }
    public string ImagePath { get { return _imgPath; } }
    public Sprite Spr { get { return _sprite; } }
}
