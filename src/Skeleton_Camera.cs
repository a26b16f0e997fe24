using UnityEngine;
using myNameSpace;

/// <summary>
/// Off-screen camera that renders a knight's skeleton into renderTexture, shown in a UI RawImage
/// (character sheet, character creator, recruit offers).
/// </summary>
public class Skeleton_Camera : MonoBehaviour {

    public new Camera camera;
    public RenderTexture renderTexture;
    public UnitSkeleton skeleton;
    public UnitAnimation_Hero unitAnimation;

    /// <summary>
    /// Renders into a new square texture of renderTextureSize pixels the skeleton wearing the
    /// sprite sheet.
    /// </summary>
    public void Setup(Texture2D spriteSheet, int renderTextureSize) {
        renderTexture = new RenderTexture(renderTextureSize, renderTextureSize, 24);
        camera.targetTexture = renderTexture;
        ChangeSpriteSheet(spriteSheet);
        skeleton.Init(new Sprite_Tiles());
    }

    /// <summary>
    /// A recruit's portrait: its overmap look, standing facing down.
    /// </summary>
    public void Setup(Hero_Recruit_Info heroRecruitInfo) {
        Setup(heroRecruitInfo.heroInfo.skeleton.GetSkeletonSpriteSheetOvermap(), 256);
        unitAnimation.PlayAnim(UnitAnimType.Idle, new Vector3(0, -1));
    }

    public void ChangeSpriteSheet(Texture2D spriteSheet) {
        skeleton.GetComponent<MeshRenderer>().material.mainTexture = spriteSheet;
    }

    public void DestroySelf() {
        Destroy(gameObject);
    }
}
