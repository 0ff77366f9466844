/*
 * Waits DestroyTime seconds through its timer, then spawns GameManager.Effect.DamageKawarimi where
 * it stands, with z forced to 1, and destroys itself a moment later.
 */
using UnityEngine;

// ダメージした際に生成されるかわり身
public class Dummy : MonoBehaviour
{
    [SerializeField]
    private float destroyTime = 1f;
    public float DestroyTime
    {
        get { return destroyTime; }
        private set { destroyTime = value; }
    }
    private CommonLib.Timer timer = new CommonLib.Timer();

    void Start()
    {
        timer.waitingTime = DestroyTime;
    }
    void Update()
    {
        if (timer.Update())
        {
            GameObject damageKawarimi = GameManager.Effect.DamageKawarimi;
            Vector3 pos = transform.position;
            pos.z = 1f;
            Instantiate(damageKawarimi, pos, Quaternion.identity);
            Destroy(gameObject, 0.01f);
        }
    }
}
