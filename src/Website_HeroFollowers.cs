/*
 * Sets up a still scene in which only the animations play. The hero skeleton idles facing down,
 * the units under Minions and Arrows play walk-right animations, and those under Shielders play
 * walk-left. Nothing here changes any unit's position.
 */
using UnityEngine;

public class Website_HeroFollowers : MonoBehaviour {

    private void Awake() {

        GameState.Init();
        UnitSkeleton.Init_Static();
        GameState.Skeleton skel = new GameState.Skeleton(false);

        // Setup Hero Skeleton
        transform.Find("HeroSkeleton").GetComponent<MeshRenderer>().material.mainTexture = skel.spriteSheet;
        transform.Find("HeroSkeleton").GetComponent<UnitSkeleton>().MyAwake();
        transform.Find("HeroSkeleton").GetComponent<UnitSkeleton>().Init(new Sprite_Tiles());
        transform.Find("HeroSkeleton").GetComponent<UnitSkeleton>().PlayAnim(myNameSpace.UnitAnim.IdleDown, false, 1f);

        // Every child is scaled to 0.99; shielders also get a negative x scale, which flips them
        // horizontally.
        float scale = .99f;

        // Setup Minions
        foreach (Transform child in transform.Find("Minions")) {
            child.GetComponent<UnitSkeleton>().MyAwake();
            child.GetComponent<UnitSkeleton>().Init(new Sprite_Tiles(0, 0, 0, 0));
            // Each child gets a random animation speed between 0.8 and 1.2, so the units do not
            // step in unison.
            child.GetComponent<UnitSkeleton>().PlayAnim(myNameSpace.UnitAnim.MinionWalkRight, false, Random.Range(.8f, 1.2f));
            child.localScale = new Vector3(scale, scale, 1);
        }
        // Setup Arrows
        foreach (Transform child in transform.Find("Arrows")) {
            child.GetComponent<UnitSkeleton>().MyAwake();
            child.GetComponent<UnitSkeleton>().Init(new Sprite_Tiles(0, 0, 0, 0));
            child.GetComponent<UnitSkeleton>().PlayAnim(myNameSpace.UnitAnim.ArrowWalkRight, false, Random.Range(.8f, 1.2f));
            child.localScale = new Vector3(scale, scale, 1);
        }
        // Setup Shielders
        foreach (Transform child in transform.Find("Shielders")) {
            child.GetComponent<UnitSkeleton>().MyAwake();
            child.GetComponent<UnitSkeleton>().Init(new Sprite_Tiles(0, 0, 0, 0));
            child.GetComponent<UnitSkeleton>().PlayAnim(myNameSpace.UnitAnim.ShielderWalkLeft, false, Random.Range(.8f, 1.2f));
            child.localScale = new Vector3(-scale, scale, 1);
        }

    }

}
