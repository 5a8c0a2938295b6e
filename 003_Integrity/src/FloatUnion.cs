/*
 * Stores a float and an int in the same four bytes; ApproxSqrt does integer arithmetic on those
 * bits, overwrites the stored value, and returns the new float.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit)]
public struct FloatUnion
{
    [FieldOffset(0)]
    public float x;

    [FieldOffset(0)]
    public int n;

    public FloatUnion(float x)
    {
        this.n = 0;
        this.x = x;
    }

    public float ApproxSqrt()
    {
        n -= 1 << 23;
        n >>= 1;
        n += 1 << 29;

        return x;
    }
}
