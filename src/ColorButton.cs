/*
 * Recolors the player mesh through EquipManager, using the serialized HueParam for hair and this
 * button's own Image color for skin.
 */
using UnityEngine;

public class ColorButton : MonoBehaviour {

    [SerializeField] private HueParam m_param;

    public void ChangeHairColor()
    {
        SingletonMonoBehaviour<EquipManager>.Instance.ChangeHairColor(GameData.PlayerMeshObject, m_param, true);
    }

    public void ChangeSkinColor()
    {
        SingletonMonoBehaviour<EquipManager>.Instance.ChangeSkinColor(GameData.PlayerMeshObject, GetComponent<UnityEngine.UI.Image>().color, true);
    }

}
