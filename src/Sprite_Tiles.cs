/// <summary>
/// The tile rectangle of a skeleton's sprite sheet, passed to UnitSkeleton.Init. The empty
/// constructor leaves it all zero, the same as (0, 0, 0, 0).
/// </summary>
public class Sprite_Tiles {

    public int x;
    public int y;
    public int width;
    public int height;

    public Sprite_Tiles() {
    }

    public Sprite_Tiles(int x, int y, int width, int height) {
        this.x = x;
        this.y = y;
        this.width = width;
        this.height = height;
    }
}
