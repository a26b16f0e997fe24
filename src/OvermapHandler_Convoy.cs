/*
 * Scene view of one convoy. Spawn instantiates the prefab under OvermapHandler's transform and
 * calls Setup, which caches the text meshes, colours the circle by side and shows army size and
 * gold. OvermapHandler then calls MyUpdate each frame to follow the model's position and army
 * size.
 */
using System;
using UnityEngine;

public class OvermapHandler_Convoy : MonoBehaviour
{
    public Overmap_Convoy overmapConvoy;

    private TextMesh armySizeTextMesh;
    private TextMesh goldAmountTextMesh;

    public void Setup(Overmap_Convoy overmapConvoy)
    {
        this.overmapConvoy = overmapConvoy;

        // Uses localPosition, so model coordinates are taken relative to OvermapHandler's
        // transform.
        transform.localPosition = overmapConvoy.GetPosition();

        armySizeTextMesh = transform.Find("ArmySizeTextMesh").GetComponent<TextMesh>();
        armySizeTextMesh.text = "" + overmapConvoy.army.soldierAmount;

        goldAmountTextMesh = transform.Find("GoldAmountTextMesh").GetComponent<TextMesh>();
        // Gold is written only here; MyUpdate does not refresh it.
        goldAmountTextMesh.text = "" + GetGoldAmount();

        transform.Find("CircleSprite").GetComponent<SpriteRenderer>().color = (overmapConvoy.IsEnemy() ? Overmap.colorEnemy : Overmap.colorFriendly);
    }

    public void MyUpdate()
    {
        transform.localPosition = overmapConvoy.GetPosition();
        armySizeTextMesh.text = "" + overmapConvoy.army.soldierAmount;
    }

    public Vector3 GetPosition()
    {
        return overmapConvoy.GetPosition();
    }

    public Army GetArmy()
    {
        return overmapConvoy.army;
    }

    public int GetGoldAmount()
    {
        return overmapConvoy.goldAmount;
    }

    public void DestroySelf()
    {
        UnityEngine.Object.Destroy(gameObject);
    }

    public static OvermapHandler_Convoy Spawn(Overmap_Convoy overmapConvoy)
    {
        // Needs OvermapHandler.instance to be set. The prefab must carry this component and
        // children named ArmySizeTextMesh, GoldAmountTextMesh and CircleSprite.
        Transform convoy_transform = UnityEngine.Object.Instantiate(Resource_Loader.Load("Overmap/pfOvermapHandler_Convoy", null));
        convoy_transform.parent = OvermapHandler.instance.transform;
        OvermapHandler_Convoy overmapHandlerConvoy = convoy_transform.GetComponent<OvermapHandler_Convoy>();
        overmapHandlerConvoy.Setup(overmapConvoy);
        return overmapHandlerConvoy;
    }
}
