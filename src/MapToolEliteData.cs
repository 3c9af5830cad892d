/// <summary>
/// The elite enemy of a map-tool stage: card idx, star, level, ability levels and its own hp,
/// damage and move speed (0 keeps the card's speed); it appears once time seconds have passed.
/// </summary>
[System.Serializable]
public class MapToolEliteData
{
    public int idx;
    public int star;
    public float time;
    public int level;
    public int abill1;
    public int abill2;
    public int damage;
    public int hp;
    public float moveSpeed;
}
