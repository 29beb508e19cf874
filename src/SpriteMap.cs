/*
 * Picks a sprite by name from a serialized array and shows it in the Image on the same object. It
 * can also return the match without assigning it. Both lookups scan the array in order and take
 * the first sprite whose name matches.
 */
using UnityEngine.UI;
using UnityEngine;
using XLua;

[LuaCallCSharp]
public class SpriteMap : MonoBehaviour 
{
    public Sprite[] Sprites;

    private Image _myImg = null;

    protected Image myImg
    {
        get
        {
            if(_myImg == null)
                _myImg = GetComponent<Image>();
            return _myImg;
        }
    }

    /// <summary>
    /// 根据id返回是否赋值成功
    /// 设置sprite 为图片名称
    /// </summary>
    public virtual bool SetSpriteByID(string name = null)
    {
        bool result = false;
        // A null name clears the image and still counts as success.
        if(name == null)
        {
            myImg.sprite = null;
            result = true;
        }
        else
        {
            // Returns false when the array is empty, no Image is present or no name matches.
            if(Sprites != null && Sprites.Length > 0 && myImg != null)
            {
                for (int i = 0; i < Sprites.Length; i++) 
                {
                    Sprite _sprite = Sprites[i];
                    if(_sprite.name == name)
                    {
                        myImg.sprite = _sprite;
                        result = true;
                        break;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns null when the array is missing or no name matches.
    /// </summary>
    public virtual Sprite GetSpriteByName(string name){

        Sprite result = null;
        if(Sprites!=null){
            for (int i = 0; i < Sprites.Length; i++) 
            {
                Sprite _s = Sprites[i];
                if(_s.name == name)
                {
                    result = _s;
                    break;
                }
            }
        }
        return result;
    }
}
