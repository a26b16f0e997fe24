/*
 * Shows one roaming army on the overmap. Spawn creates the prefab under OvermapHandler's transform
 * and calls Setup, which finds the text mesh and picks the circle colour and army sprite from
 * IsEnemy. MyUpdate then resyncs position and soldier count only, so the enemy or friendly look is
 * fixed at Setup. DestroySelf removes the whole GameObject.
 */
using UnityEngine;

public class OvermapHandler_Roamer : MonoBehaviour {

	private TextMesh armySizeTextMesh;
    public Overmap_Roamer overmapRoamer;


    public void Setup(Overmap_Roamer overmapRoamer) {
        this.overmapRoamer = overmapRoamer;

        transform.localPosition = overmapRoamer.GetPosition();

        armySizeTextMesh = transform.Find("ArmySizeTextMesh").GetComponent<TextMesh>();
        armySizeTextMesh.text = "" + overmapRoamer.army.soldierAmount;

        // IsEnemy picks both the colour here and the sprite on the next line, so the two always
        // match.
        transform.Find("CircleSprite").GetComponent<SpriteRenderer>().color = overmapRoamer.IsEnemy() ? Overmap.colorEnemy : Overmap.colorFriendly;
        transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = overmapRoamer.IsEnemy() ? SpriteHolder.instance.s_overmapArmyEnemy : SpriteHolder.instance.s_overmapArmyFriendly;
    }

    
    public void MyUpdate() {
        transform.localPosition = overmapRoamer.GetPosition();
        armySizeTextMesh.text = "" + overmapRoamer.army.soldierAmount;
    }

    public Vector3 GetPosition() {
        return overmapRoamer.GetPosition();
    }


    public Army GetArmy() {
        return overmapRoamer.army;
    }




    public void DestroySelf() {
        // Destroys the GameObject, not just this component, so the army's text and sprites go with
        // it.
        Destroy(gameObject);
    }



    public static OvermapHandler_Roamer Spawn(Overmap_Roamer overmapRoamer) {
        Transform roamerTransform = GameObject.Instantiate(Resource_Loader.Load("Overmap/pfOvermapHandler_Roamer", null)).transform;
        roamerTransform.parent = OvermapHandler.instance.transform;


        OvermapHandler_Roamer overmapHandler_Roamer = roamerTransform.GetComponent<OvermapHandler_Roamer>();
        overmapHandler_Roamer.Setup(overmapRoamer);

        return overmapHandler_Roamer;
    }

}
