/*
 * Plain holder for one picture book entry: image, place and permission fields, description, name,
 * URL, mark info, an obtained flag, and win and yell messages.
 */
using UnityEngine;

//図鑑に表示するキャラクターのデータ
public class PictureBookCharacterData
{
    public Sprite img;
    public string prefecture_name;
    public string city_name;
    public string permission_no;
    public string area;
    public string description;
    public string name;
    public string url;
    public string mark_Info;
    public bool getflg;
    public string win_message_1;
    public string win_message_2;
    public string win_message_3;
    public string yell_message;
}
