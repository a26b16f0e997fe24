using UnityEngine;

/// <summary>
/// Off-screen camera that renders a knight's skeleton into renderTexture, shown in a UI RawImage
/// (character sheet, character creator, recruit offers).
/// </summary>
public class Skeleton_Camera : MonoBehaviour {

    public new Camera camera;
    public RenderTexture renderTexture;
    public UnitSkeleton skeleton;
    public UnitAnimation_Hero unitAnimation;

    public void Setup(Texture2D spriteSheet, int renderTextureSize) {
        throw new System.NotImplementedException();
    }

    public void Setup(Hero_Recruit_Info heroRecruitInfo) {
        throw new System.NotImplementedException();
    }

    public void ChangeSpriteSheet(Texture2D spriteSheet) {
        throw new System.NotImplementedException();
    }

    public void DestroySelf() {
        Destroy(gameObject);
    }
}
