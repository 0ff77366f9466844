/*
 * Walk extends the empty AIBase and computes a back-and-forth velocity from a timer. RandomWalking
 * must be called every frame, and callers read the result through GetVelocity2D.
 */
using UnityEngine;

public class AIBase {

}

public class Walk : AIBase {
    public bool Inside = false;
    private float timer = 0f;
    public int backTime = 2;
    public int preTime = 2;
    public float WaitTime = 2f;
    private Vector2 velocity2d = new Vector2(0f,0f);

    public Vector2 GetVelocity2D(){
        return velocity2d;
    }

    /// <summary>
    /// While Inside, it moves backDirection for backTime seconds and then preDirection for preTime
    /// seconds before the cycle restarts. With 2 and 2, t = 1 goes back, t = 3 goes forward, and t
    /// = 4 resets the timer. On that reset frame, and whenever the caller is outside, the last
    /// velocity is left unchanged.
    /// </summary>
    public void RandomWalking(float speed ,int preDirection ,int backDirection, float velocityY) {

        if (Inside) {
            timer += Time.deltaTime;

            if (timer < backTime) {
                float x = speed * backDirection;
                velocity2d = new Vector2(x , velocityY);

            } else if (timer < preTime + backTime) {
                float x = speed * preDirection;
                velocity2d = new Vector2(x , velocityY);

            } else {
                timer = 0f;
            }

        } else {
            timer = 0f;
        }
    }

    public void ResetTime() {
        timer = 0f;
    }

}
