/*
 * A collectible whose Get runs once, and only while the game is playing. It calls the subclass
 * hook Getting, then destroys the object after DestroyTime; isGet blocks repeats during that
 * delay.
 */
using UnityEngine;

public class ItemBase : GimmickBase {
    public ItemTag itemTag;

    bool isGet;

    protected float DestroyTime = 0.01f;

    public void Get() {
        if (GameManager.IsPlaying())
        {
            if (!isGet)
            {
                isGet = true;
                Getting();
                Destroy(gameObject, DestroyTime);
            }
        }
        
    }

    protected virtual void Getting() { }
}
