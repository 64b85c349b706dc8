// A rectangle of the island and the ground texture its spawn points must stand on
public class Zone
{
    public float maxX, minX, maxZ, minZ;
    public int textureIndex;
}
