/*
 * Controls a body the player steers in one level. While no result flag is set, holding the mouse
 * button or a touch with fingerId 0 drags it toward the pointer with gravity off. Start resets the
 * position, goal and the static flags in ManagerGeneral, and OnEnable reruns it, so toggling the
 * level object restarts the round. Touching an object tagged "espinas" counts and saves a death;
 * touching "meta" moves the goal through up to three points, chosen by level number, before
 * victory and unlocking the next level.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ManagerNivel : MonoBehaviour {

    /// <summary>
    /// Compared with nivelesDesbloqueados and with 20, 23 and 30 to pick how many goal points must
    /// be reached; 31 skips placing meta.
    /// </summary>
    public int nivel;
    /// <summary>
    /// Placed at puntoMeta1 on each start and moved to later points as each is reached.
    /// </summary>
    public Transform meta;

    public Transform puntoMeta1;
    public Transform puntoMeta2;
    public Transform puntoMeta3;

    Vector3 objetivo;

    Animator animatorGlobo;

    Vector3 posGlobo;

    /// <summary>
    /// Once true, later collisions are ignored, so a round has only one outcome.
    /// </summary>
    bool collision;

    Rigidbody2D rigidbody2dGlobo;

    /// <summary>
    /// Until the first press the body stays kinematic and does not fall.
    /// </summary>
    bool pulsado = false;

    /// <summary>
    /// Goals reached this round, cleared by Start.
    /// </summary>
    int metas;

    private void Awake()
    {
        // Captured once in Awake before any movement, so every restart returns the body to the
        // same spot.
        posGlobo = transform.position;
        animatorGlobo = GetComponent<Animator>();
        rigidbody2dGlobo = GetComponent<Rigidbody2D>();
    }

    void Start()
    {
        metas = 0;
        pulsado = false;
        animatorGlobo.SetBool("revento", false);
        collision = false;
        transform.position = posGlobo;
        objetivo = posGlobo;
        if (nivel != 31)
        {
            meta.position = puntoMeta1.position;
        }
        // Clearing the latch lets ManagerGeneral run GameOver again for this round.
        ManagerGeneral.checkGameOver = false;
        ManagerGeneral.derrota = false;
        ManagerGeneral.victoria = false;
        ManagerGeneral.nivelActual = nivel;
    }

    private void OnEnable()
    {
        // Lets ManagerGeneral restart a level just by deactivating and reactivating its object.
        Start();
    }

    void Update () {

        if (!ManagerGeneral.exitbool)
        {
            if (!ManagerGeneral.derrota && !ManagerGeneral.victoria)
            {
                // Gravity is restored every frame, so a press turns it off only for frames in
                // which it is held.
                rigidbody2dGlobo.gravityScale = 2;
                rigidbody2dGlobo.isKinematic = false;

                foreach (Touch touch in Input.touches)
                {
                    // Only the touch with fingerId 0 steers; other fingers are ignored.
                    if (touch.fingerId == 0)
                    {
                        rigidbody2dGlobo.gravityScale = 0;
                        pulsado = true;
                        objetivo = touch.position;
                        // The target is the pointer's screen position used as is, and the body
                        // moves toward it by at most 60 units per second.
                        transform.position = Vector3.MoveTowards(transform.position, objetivo, 60 * Time.deltaTime);
                    }
                }

                if (Input.GetMouseButton(0))
                {
                    rigidbody2dGlobo.gravityScale = 0;
                    pulsado = true;
                    objetivo = Input.mousePosition;
                    transform.position = Vector3.MoveTowards(transform.position, objetivo, 60 * Time.deltaTime);
                }

                // pulsado is never cleared here, so after the first press the body stays
                // non-kinematic under gravity 2 until the level restarts.
                if (!pulsado)
                {
                    rigidbody2dGlobo.isKinematic = true;
                }
            }
            else
            {
                // Freezing on a result holds the body still while GameOver shows the message.
                rigidbody2dGlobo.isKinematic = true;
            }
        }
        else
        {
            rigidbody2dGlobo.isKinematic = true;
        }
	}

    void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.tag == "espinas" && !collision)
        {
            ManagerGeneral.audiosourceEfecto.Play();
            // Saved at once so the count persists even if the round never finishes.
            ManagerGeneral.contDeaths++;
            PlayerPrefs.SetInt("contDeaths", ManagerGeneral.contDeaths);
            collision = true;
            animatorGlobo.SetBool("revento", true);
            ManagerGeneral.derrota = true;
        }
        else if (other.gameObject.tag == "meta" && !collision)
        {
            // Levels up to 20 end on the first goal, 21 to 23 on the second and 24 to 30 on the
            // third; above 30 a goal does nothing.
            if (nivel <= 20)
            {
                // Progress only grows when the newest unlocked level is beaten: with
                // nivelesDesbloqueados at 5, winning level 5 sets 6, but winning level 3 leaves 5.
                if (nivel == ManagerGeneral.nivelesDesbloqueados)
                {
                    ManagerGeneral.nivelesDesbloqueados = nivel + 1;
                    PlayerPrefs.SetInt("nivelesDesbloqueados", nivel + 1);
                }
                collision = true;
                ManagerGeneral.victoria = true;
            }
            else if (nivel <= 23)
            {
                // Each touch moves meta to the next point, so the same object is touched again
                // there.
                metas++;

                if (metas == 1)
                {
                    meta.position = puntoMeta2.position;
                }
                else if (metas == 2)
                {
                    if (nivel == ManagerGeneral.nivelesDesbloqueados)
                    {
                        ManagerGeneral.nivelesDesbloqueados = nivel + 1;
                        PlayerPrefs.SetInt("nivelesDesbloqueados", nivel + 1);
                    }
                    collision = true;

                    ManagerGeneral.victoria = true;
                }
            }
            else if(nivel <= 30)
            {
                metas++;

                if (metas == 1)
                {
                    meta.position = puntoMeta2.position;
                }
                else if (metas == 2)
                {
                    meta.position = puntoMeta3.position;
                }
                else if (metas == 3)
                {
                    if (nivel == ManagerGeneral.nivelesDesbloqueados)
                    {
                        ManagerGeneral.nivelesDesbloqueados = nivel + 1;
                        PlayerPrefs.SetInt("nivelesDesbloqueados", nivel + 1);
                    }
                    collision = true;
                    ManagerGeneral.victoria = true;
                }
            }
        }
    }
}
