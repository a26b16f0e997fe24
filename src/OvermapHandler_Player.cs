/*
 * Shows the player's hero on the overmap. Spawn creates the prefab under OvermapHandler's
 * transform and calls Setup, which finds child components by name and draws the first position and
 * soldier count. After that, MyUpdate must be called from outside to resync position, count and
 * the interact button. Start subscribes to input changes so the button sprite follows the current
 * input scheme, and OnDestroy unsubscribes.
 */
using UnityEngine;

public class OvermapHandler_Player: MonoBehaviour {

	private TextMesh armySizeTextMesh;
    public Overmap_Hero overmapHero;
    private SpriteRenderer buttonSpriteRenderer;
    private GameObject buttonSpriteRendererGO;




    
    /// <summary>
    /// Must run before Start, because OnChangeInput reads buttonSpriteRenderer; Spawn calls it
    /// right after Instantiate, so the field is set first.
    /// </summary>
    public void Setup(Overmap_Hero overmapHero) {
        this.overmapHero = overmapHero;

        transform.localPosition = overmapHero.GetPosition();

        armySizeTextMesh = transform.Find("ArmySizeTextMesh").GetComponent<TextMesh>();
        armySizeTextMesh.text = "" + overmapHero.army.soldierAmount;
        
        
        UnitSkeleton.Init_Static();
        UnitSkeleton unitSkeleton = transform.Find("Body").GetComponent<UnitSkeleton>();
        transform.Find("Body").GetComponent<MeshRenderer>().material.mainTexture = GameState.playerInfo.GetSkeletonSpriteSheetOvermap();
        unitSkeleton.Init(new Sprite_Tiles(), 1f);
        

        buttonSpriteRenderer = transform.Find("Button").GetComponent<SpriteRenderer>();
        buttonSpriteRendererGO = transform.Find("Button").gameObject;
    }

    private void Start() {
        InputHandler.onChangeInput += OnChangeInput;
        // Called once directly so the button sprite is right at once instead of only after the
        // first input change.
        OnChangeInput();
    }

    void OnDestroy() {
        // Without this, the static event would keep calling OnChangeInput on a destroyed object.
        InputHandler.onChangeInput -= OnChangeInput;
    }

    private void OnChangeInput() {
        buttonSpriteRenderer.sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Overmap_A);
    }

    public void MyUpdate() {
        transform.localPosition = overmapHero.GetPosition();

        armySizeTextMesh.text = "" + overmapHero.army.soldierAmount;
        
        



        // Visibility is checked again on every MyUpdate, so the button shows only while the player
        // is next to an interactable node.
        if (OvermapHandler.IsPlayerNextToInteractableNode()) {
            buttonSpriteRendererGO.SetActive(true);
        } else {
            buttonSpriteRendererGO.SetActive(false);
        }
    }

    public Vector3 GetPosition() {
        return overmapHero.GetPosition();
    }


    public static OvermapHandler_Player Spawn(Overmap_Hero overmapHero) {
        Transform playerTransform = GameObject.Instantiate(Resource_Loader.Load("Overmap/pfOvermapHandler_Player", null)).transform;
        playerTransform.parent = OvermapHandler.instance.transform;


        OvermapHandler_Player overmapHandler_Player = playerTransform.GetComponent<OvermapHandler_Player>();
        overmapHandler_Player.Setup(overmapHero);

        return overmapHandler_Player;
    }


}
