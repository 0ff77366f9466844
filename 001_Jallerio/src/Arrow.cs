/*
 * Drives a fired arrow that lives at most destroyTime seconds and flickers its sprite's grey level
 * on a timer. While the game is playing, it reacts to trigger contacts by tag. Walls and damage
 * areas stop it and remove it after hitDestroyTime, and the game boundary removes it at once.
 * Player body parts damage the player once, and a player attack destroys both objects. isHit keeps
 * an arrow that is already stuck from damaging the player.
 */
using static CommonLib;
using UnityEngine;

public class Arrow : MonoBehaviour
{
    private const float ColorEarliness = 0.07f;

    public const float PrimaryColor = 0.5f;
    
    public float destroyTime = 3.0f;       //!< キャラクター死亡時のエフェクト再生時間
    public float hitDestroyTime = 0.5f;    //!< 矢が消えるまでの時間
    public float flashingIntarvalTime = 0.3f; //!< 色点滅間隔時間
    public float colorFlashingPercent = 0.25f;    //!< 色点滅の何割か

    private bool                isHit = false;  //!< ヒット判定フラグ
    private SpriteRenderer      spriteRenderer; //!< 色制御
    private float               flashColor = PrimaryColor;   //!< 色値
    private Timer               flashingColorTimer = new Timer();    //!< 色点滅間隔時間計測
    private int                 colorDirection = -1;    //!< 色の向き


    private void Awake()
    {
        this.spriteRenderer = this.gameObject.GetComponent<SpriteRenderer>();
    }

    private void Start()
    {
        // The interval is read from the inspector value only here, when the object starts.
        this.flashingColorTimer.waitingTime = this.flashingIntarvalTime;
        Destroy(this.gameObject, this.destroyTime);
        if(this.spriteRenderer != null)
        {
            this.spriteRenderer.color = new Color(PrimaryColor, PrimaryColor, PrimaryColor, 1.0f);
        }

    }

    private void Update()
    {
        // Each time the timer reports true, the direction flips and the grey value moves by 0.5 ×
        // 0.25 = 0.125 with the defaults. Starting from 0.5, the first flip gives 0.625 and the
        // next returns to 0.5, so the sprite alternates between those two values.
        if(this.flashingColorTimer.Update() && this.spriteRenderer != null)
        {
            colorDirection *= -1;
            flashColor += PrimaryColor * colorFlashingPercent * colorDirection;
            this.spriteRenderer.color = new Color(flashColor, flashColor, flashColor, 1.0f);
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (GameManager.IsPlaying())
        {
            switch (col.tag)
            {
                case "Wall":
                case "SpecialBlock":
                case "Damage":
                    if (isHit == false)
                    {
                        isHit = true;

                        // The collider goes away after 0.01 s so no further triggers occur, while
                        // the stopped arrow stays visible until hitDestroyTime.
                        Destroy(GetComponent<Collider2D>(), 0.01f);
                        Destroy(gameObject, hitDestroyTime);
                        gameObject.tag = "Untagged";
                        DisableArrow();
                    }
                    break;
                case "GameWall":
                    Destroy(gameObject);
                    break;

                case "PlayerBody":
                case "PlayerFoot":
                case "PlayerHead":
                    if (isHit == false)
                    {
                        GameObject player = GameObject.FindWithTag("Player");
                        if (player != null)
                        {
                            PlayerControl playerControl = player.GetComponent<PlayerControl>();
                            if (playerControl != null)
                            {
                                playerControl.TakeDamage();
                            }
                        }
                        DisableArrow();
                    }
                    // The arrow is destroyed on any player contact, even when isHit is already set
                    // and no damage is dealt.
                    Destroy(gameObject);
                    break;

                case "PlayerAttack":
                    isHit = true;
                    Destroy(gameObject);
                    Destroy(col.gameObject);
                    break;
            }
        }
    }

    private void DisableArrow()
    {
        Rigidbody2D rigidbody2D = GetComponent<Rigidbody2D>();
        // Making the body kinematic stops physics from moving the arrow after it has struck
        // something.
        rigidbody2D.isKinematic = true;

        foreach (PolygonCollider2D col in GetComponents<PolygonCollider2D>())
        {
            col.enabled = false;
        }
        foreach (PolygonCollider2D col in GetComponentsInChildren<PolygonCollider2D>())
        {
            col.enabled = false;
        }

    }
}
