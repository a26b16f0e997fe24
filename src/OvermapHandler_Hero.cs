/*
 * Scene view of one non-player hero, built like the convoy view. Spawn instantiates the prefab
 * under OvermapHandler, and Setup fills in army size, side colour, level, a skeleton body textured
 * with the hero's overmap sprite sheet, and a fog-of-war child. MyUpdate then keeps the position
 * and army size current.
 */
using System;
using UnityEngine;

public class OvermapHandler_Hero : MonoBehaviour
{
    public Overmap_Hero overmapHero;

    private TextMesh armySizeTextMesh;

    public void Setup(Overmap_Hero overmapHero)
    {
        this.overmapHero = overmapHero;

        transform.localPosition = overmapHero.GetPosition();

        armySizeTextMesh = transform.Find("ArmySizeTextMesh").GetComponent<TextMesh>();
        armySizeTextMesh.text = "" + overmapHero.army.soldierAmount;

        transform.Find("CircleSprite").GetComponent<SpriteRenderer>().color = (overmapHero.IsEnemy() ? Overmap.colorEnemy : Overmap.colorFriendly);

        // Static skeleton setup is called before this body's own Init.
        UnitSkeleton.Init_Static();
        UnitSkeleton unitSkeleton = transform.Find("Body").GetComponent<UnitSkeleton>();
        // Reading .material gives this renderer its own material instance, so the texture change
        // does not touch other objects sharing the prefab's material.
        transform.Find("Body").GetComponent<MeshRenderer>().material.mainTexture = overmapHero.GetSkeletonSpriteSheetOvermap();
        unitSkeleton.Init(new Sprite_Tiles(), 1);

        // level is zero-based, so 0 shows as 1.
        transform.Find("Level").GetComponent<TextMesh>().text = "" + (overmapHero.heroInfo.level + 1);

        // Enemy heroes lose the FogOfWarClearer child; friendly ones get it switched on.
        if (overmapHero.IsEnemy())
        {
            UnityEngine.Object.Destroy(transform.Find("FogOfWarClearer").gameObject);
        }
        else
        {
            transform.Find("FogOfWarClearer").gameObject.SetActive(true);
        }
    }

    public void MyUpdate()
    {
        transform.localPosition = overmapHero.GetPosition();
        armySizeTextMesh.text = "" + overmapHero.army.soldierAmount;
    }

    public Vector3 GetPosition()
    {
        return overmapHero.GetPosition();
    }

    public Army GetArmy()
    {
        return overmapHero.army;
    }

    public void DestroySelf()
    {
        UnityEngine.Object.Destroy(gameObject);
    }

    public static OvermapHandler_Hero Spawn(Overmap_Hero overmapHero)
    {
        Transform hero_transform = UnityEngine.Object.Instantiate(Resource_Loader.Load("Overmap/pfOvermapHandler_Hero", null));
        hero_transform.parent = OvermapHandler.instance.transform;
        OvermapHandler_Hero overmapHandlerHero = hero_transform.GetComponent<OvermapHandler_Hero>();
        overmapHandlerHero.Setup(overmapHero);
        return overmapHandlerHero;
    }
}
