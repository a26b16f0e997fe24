/*
 * Plays a looping scene in which a hero skeleton dashes and slashes, first to the right and then
 * to the left, while a minion walks in from the left and a shielder from the right. Awake prepares
 * the static helpers, the skeleton sprites and the effect animators, and registers a per-frame
 * function that slides both walkers. SetupAnim's timers then move the hero and walkers and toggle
 * the minionWalk and shielderWalk flags, which set the walkers' speed. Its last timer calls
 * SetupAnim again, so each round schedules the next.
 */
using UnityEngine;

public class Website_GreenlightGif : MonoBehaviour {

    private Transform dashTrans;
    private Transform swordSlashTrans;
    private Transform heroSkeletonTrans;
    private Transform minionTrans;
    private Transform shielderTrans;
    private SpriteAnimator dashAnimator;
    private SpriteAnimator swordSlashAnimator;
    private SpriteAnimator logoAnimator;
    private UnitSkeleton heroSkeleton;
    private UnitSkeleton minionSkeleton;
    private UnitSkeleton shielderSkeleton;
    private TextMesh timerTextMesh;
    private bool minionWalk;
    private bool shielderWalk;

    private void Awake() {
        // These static setup calls run before the skeletons, timers and updater below are first
        // used.
        GameState.Init();
        UnitSkeleton.Init_Static();
        GameState.Skeleton skel = new GameState.Skeleton(false);
        FunctionTimer.Init_Static();

        // Setup Hero Skeleton
        transform.Find("HeroSkeleton").GetComponent<MeshRenderer>().material.mainTexture = skel.spriteSheet;
        transform.Find("HeroSkeleton").GetComponent<UnitSkeleton>().MyAwake();
        transform.Find("HeroSkeleton").GetComponent<UnitSkeleton>().Init(new Sprite_Tiles());

        Time.timeScale = 1f;

        timerTextMesh = transform.Find("Timer").GetComponent<TextMesh>();
        dashTrans = transform.Find("Dash");
        dashAnimator = dashTrans.GetComponent<SpriteAnimator>();
        // When the dash animation loops, its object is hidden, so each PlayDash shows a single
        // pass; the slash and the logo overlay work the same way.
        dashAnimator.onLoop = delegate { DisableOnLoop(dashTrans); };

        swordSlashTrans = transform.Find("SwordSlash");
        swordSlashAnimator = swordSlashTrans.GetComponent<SpriteAnimator>();
        swordSlashAnimator.onLoop = delegate { DisableOnLoop(swordSlashTrans); };


        heroSkeletonTrans = transform.Find("HeroSkeleton");
        heroSkeleton = heroSkeletonTrans.GetComponent<UnitSkeleton>();
        heroSkeleton.PlayAnim(myNameSpace.UnitAnim.IdleRight, false, 1f);

        minionTrans = transform.Find("Minions").Find("Minion");
        minionSkeleton = minionTrans.GetComponent<UnitSkeleton>();
        minionSkeleton.MyAwake();
        minionSkeleton.Init(new Sprite_Tiles(0, 0, 0, 0));
        minionSkeleton.PlayAnim(myNameSpace.UnitAnim.MinionIdleRight, false, 1f);

        shielderTrans = transform.Find("Shielders").Find("Sprite");
        shielderSkeleton = shielderTrans.GetComponent<UnitSkeleton>();
        shielderSkeleton.MyAwake();
        shielderSkeleton.Init(new Sprite_Tiles(0, 0, 0, 0));
        shielderSkeleton.PlayAnim(myNameSpace.UnitAnim.ShielderIdleLeft, false, 1f);

        logoAnimator = transform.Find("Square").Find("Logo_Overlay").GetComponent<SpriteAnimator>();
        logoAnimator.onLoop = delegate { DisableOnLoop(transform.Find("Square").Find("Logo_Overlay")); };

        // Both walkers start at full speed from opposite sides, the minion at x = -125 and the
        // shielder at x = 100.
        shielderWalk = true;
        minionWalk = true;
        minionTrans.position = new Vector3(-125, -85);
        shielderTrans.position = new Vector3(100, -85);
        minionSkeleton.PlayAnim(myNameSpace.UnitAnim.MinionWalkRight, false, 1f);
        shielderSkeleton.PlayAnim(myNameSpace.UnitAnim.ShielderWalkLeft, false, 1f);


        FunctionUpdater.Init_Static();
        FunctionUpdater.NewFunc(delegate {
            // A walking unit moves 100 units per second, otherwise 50; the minion moves toward +x
            // and the shielder toward -x.
            if (minionWalk) {
                minionTrans.position += new Vector3(100, 0) * Time.deltaTime;
            } else {
                minionTrans.position += new Vector3(50, 0) * Time.deltaTime;
            }
            if (shielderWalk) {
                shielderTrans.position += new Vector3(-100, 0) * Time.deltaTime;
            } else {
                shielderTrans.position += new Vector3(-50, 0) * Time.deltaTime;
            }
            return false;
        }, string.Empty);

        SetupAnim();
    }

    private void Update() {
        // Shows elapsed time in whole milliseconds; for example, Time.time 1.2344 gives 1234.4,
        // which rounds to 1234.
        timerTextMesh.text = string.Empty + Mathf.Round(Time.time * 1000);
    }

    private void SetupAnim() {
        // One round: the timers at 0.1 s and 0.3 s strike the shielder on the right, those at 0.5
        // s and 0.7 s strike the minion on the left, and the one at 0.9 s starts the next round.
        FunctionTimer.NewTimer(delegate {
            // Left
            PlayLogoOverlay();
            PlayDash(new Vector3(-5f, -96.8f), 0f);
            heroSkeletonTrans.position = new Vector3(45f, heroSkeletonTrans.position.y);
            heroSkeleton.PlayAnim(myNameSpace.UnitAnim.SwordRight, false, 1f);
            // On the first hit the shielder is put back at x = 100 and slowed to half speed.
            PlaySwordSlash(new Vector3(90f, -95f), new Vector3(20, 20, 1), -10f);
            shielderTrans.position = new Vector3(100, -85);
            shielderWalk = false;
        }, .1f);
        FunctionTimer.NewTimer(delegate {
            // Right
            heroSkeleton.PlayAnim(myNameSpace.UnitAnim.SwordRight, false, 1f);
            // The second slash has a negative y scale, mirroring the first vertically, and an
            // angle of +10 instead of -10. The shielder jumps to x = 150 and walks at full speed
            // again.
            PlaySwordSlash(new Vector3(115f, -95f), new Vector3(20, -20, 1), +10f);
            heroSkeletonTrans.position = new Vector3(60f, heroSkeletonTrans.position.y);
            shielderTrans.position = new Vector3(150, -85);
            shielderWalk = true;
        }, .3f);

        FunctionTimer.NewTimer(delegate {
            // Left
            PlayDash(new Vector3(5f, -96.8f), 180f);
            heroSkeletonTrans.position = new Vector3(-45f, heroSkeletonTrans.position.y);
            heroSkeleton.PlayAnim(myNameSpace.UnitAnim.SwordLeft, false, 1f);
            PlaySwordSlash(new Vector3(-90f, -95f), new Vector3(20, 20, 1), 180 - 10f);
            minionTrans.position = new Vector3(-100, -85);
            minionWalk = false;
        }, .5f);
        FunctionTimer.NewTimer(delegate {
            // Right
            heroSkeleton.PlayAnim(myNameSpace.UnitAnim.SwordLeft, false, 1f);
            PlaySwordSlash(new Vector3(-115f, -95f), new Vector3(20, -20, 1), 180 + 10f);
            heroSkeletonTrans.position = new Vector3(-60f, heroSkeletonTrans.position.y);
            minionTrans.position = new Vector3(-150, -85);
            minionWalk = true;
        }, .7f);

        FunctionTimer.NewTimer(delegate {
            SetupAnim();
        }, .9f);
    }

    private void DisableOnLoop(Transform trans) {
        trans.gameObject.SetActive(false);
    }

    private void PlaySwordSlash(Vector3 pos, Vector3 scale, float euler) {
        swordSlashTrans.gameObject.SetActive(true);
        swordSlashTrans.position = pos;
        swordSlashTrans.localScale = scale;
        swordSlashTrans.localEulerAngles = new Vector3(0f, 0f, euler);
        // Reactivates the slash object, which DisableOnLoop hid, before it is placed, scaled,
        // rotated and restarted.
        swordSlashAnimator.PlayStart();
    }

    private void PlayDash(Vector3 pos, float euler) {
        dashTrans.gameObject.SetActive(true);
        dashTrans.position = pos;
        dashTrans.localEulerAngles = new Vector3(0f, 0f, euler);
        dashAnimator.PlayStart();
    }

    private void PlayLogoOverlay() {
        logoAnimator.gameObject.SetActive(true);
        logoAnimator.PlayStart();
    }

}
