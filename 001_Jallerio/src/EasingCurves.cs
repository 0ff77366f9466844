/// <summary>
/// イージング(0～1の進み具合を0～1に写す)
/// </summary>
public static class EasingCurves
{
    public static float QuadraticOut(float t)
    {
        // Slows to a stop at t=1; t=0.5 gives 0.75.
        return t * (2f - t);
    }
}
