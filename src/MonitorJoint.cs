/*
 * A breakable part of the player's vehicle that can be knocked off and later put back. A part
 * starts in STATE_INIT, moves to STATE_NORMAL on its first FixedUpdate, and breakSequence turns a
 * normal part into a loose physics body in STATE_PIKACHU that vanishes after four seconds.
 * restoreSelf reattaches a broken part and sends it back through STATE_INIT. While normal, the
 * controller's cached braking and near-player flags drive any child flare and the renderer.
 */
using UnityEngine;

public class MonitorJoint : MonoBehaviour
{
    public JointState myState;
    public enum JointState
    {
        STATE_INIT = 0,
        STATE_NORMAL = 1,
        STATE_PIKACHU = 2
    }

    int frameCount;
    Motorcycle_Controller myController;
    Vector3 startPos;
    Vector3 startRot;
    Transform startParent;
    bool startSet = false;

    private Renderer _renderer;
    private Rigidbody _body;
    private Transform _transform;

    Color initialColor = Color.red;
    public AudioSource smashSound;
    bool hasLight = false;
    LensFlare myFlare;
    float initialIntensity;
	
	// Use this for initialization
	void Start ()
    {
        if (GameManager.playerInGarage)
        {
            return;
        }

        smashSound = GetComponent<AudioSource>();
        _renderer = GetComponent<Renderer>();
        _body = GetComponent<Rigidbody>();
        _transform = GetComponent<Transform>();

        // The controller is searched for on the parent, then the grandparent, then the
        // great-grandparent.
        myController = transform.parent.GetComponent<Motorcycle_Controller>();

        if (myController == null)
        {
            myController = transform.parent.parent.GetComponent<Motorcycle_Controller>();
        }

        if (myController == null)
        {
            myController = transform.parent.parent.parent.GetComponent<Motorcycle_Controller>();
        }

        // Parts survive only on non-AI vehicles; on AI ones the whole part object is removed at
        // once.
        if (myController.isAI)
        {
            DestroyImmediate(this.gameObject);
            return;
        }
        
        // The resting pose and parent are kept for restoreSelf, and the part registers with its
        // controller.
        startPos = _transform.localPosition;
        startRot = _transform.localEulerAngles;
        startParent = _transform.parent;
        startSet = true;
        myController.registerBreakable(this);

        if (GameManager.playerInGame)
        {
            // Parts whose names contain _FL or _FR start deactivated in game; _RL and _RR parts
            // drop children whose names contain _wide.
            if (this.name.IndexOf("_FL") > -1 || this.name.IndexOf("_FR") > -1)
            {
                // headlights don't initially exist
                gameObject.SetActive(false);
            }

            if (this.name.IndexOf("_RL") > -1 || this.name.IndexOf("_RR") > -1)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    Transform search = transform.GetChild(i);
                    if (search.name.IndexOf("_wide") > -1)
                    {
                        Destroy(search.gameObject);
                    }
                }
            }
        }




        // A child LensFlare marks the part as a light, and its brightness is stored as the full
        // braking brightness.
        if (transform.childCount > 0)
        {
            hasLight = true;

            myFlare = GetComponentInChildren<LensFlare>();

            if (myFlare == null)
            {
                hasLight = false;
            }
            else
            {
                initialIntensity = myFlare.brightness;
                initialColor = myFlare.color;
            }
        }

        
	}

    public void restoreSelf()
    {
        // Only broken parts are restored; any other state returns straight away.
        if (myState != JointState.STATE_PIKACHU)
        {
            return;
        }

        if (startSet)
        {
            _transform.parent = startParent;
            _transform.localPosition = startPos;
            _transform.localEulerAngles = startRot;
        }

        // Back in STATE_INIT, the part must pass one FixedUpdate before breakSequence accepts it
        // again.
        myState = JointState.STATE_INIT;

        if (_body)
        {
            // Unity reports destroyed components as null, so the next breakSequence adds a fresh
            // Rigidbody.
            DestroyImmediate(GetComponent<Rigidbody>());
        }

        frameCount = 0;

        gameObject.SetActive(true);
        this.enabled = true;

        if (_renderer)
        {
            _renderer.enabled = true;
        }

        CObject cTest = GetComponent<CObject>();

        if (cTest != null)
        {
            DestroyImmediate(cTest);
        }
    }

    public void breakSequence()
    {
        if (myState != JointState.STATE_NORMAL)
        {
            return;
        }

        if (smashSound != null)
        {
            smashSound.Play();
        }

        // Without a renderer the part is not detached or given physics, but it still enters
        // STATE_PIKACHU and starts its timer.
        if (_renderer != null)
        {
            transform.parent = null;

            if (_body == null)
            {
                _body = gameObject.AddComponent<Rigidbody>();
            }

            // make this thing physical
            _body.useGravity = true;
            _body.isKinematic = false;

            _body.interpolation = RigidbodyInterpolation.None;

        }

        myState = JointState.STATE_PIKACHU;
        // Four seconds of physics time before the part hides itself.
        vanishTimer = 4;
    }

    public float vanishTimer = 0f;

    void FixedUpdate()
    {
        if (myState == JointState.STATE_INIT)
        {
            myState = JointState.STATE_NORMAL;
        }

        frameCount += 1;

        if (myState == JointState.STATE_NORMAL)
        {
            if (hasLight)
            {
                if (myFlare != null)
                {
                    bool braking = false;
                    // Braking means a positive brake input or a negative speed input.
                    if (myController.cachedBrake > 0 || myController.cachedInSpeed < 0)
                    {
                        braking = true;
                    }

                    if (braking && !myFlare.enabled)
                    {
                        myFlare.enabled = true;
                    }

                    // Braking shows the flare at its stored brightness, otherwise zero; the next
                    // check then forces enabled to cachedNearPlayer, so a distant vehicle's flare
                    // stays off even when braking.
                    myFlare.brightness = (braking) ? initialIntensity : 0f;
                    
                    if (myFlare.enabled != myController.cachedNearPlayer)
                    {
                        myFlare.enabled = myController.cachedNearPlayer;
                    }
                }
            }

            if (_renderer != null)
            {
                // While the controller is flashing, the renderer is left untouched.
                if (!myController.isFlashing)
                {
                    if (_renderer.enabled != myController.cachedNearPlayer)
                    {
                        _renderer.enabled = myController.cachedNearPlayer;
                    }
                }
            }
        }
        else
        {
            if (myFlare != null)
            {
                if (myFlare.enabled)
                {
                    myFlare.enabled = false;
                }
            }

            if (myState == JointState.STATE_PIKACHU)
            {
                if (vanishTimer > 0f)
                {
                    // At a 0.02 fixed step the four seconds last 200 steps, after which the body
                    // becomes kinematic and the part is hidden.
                    vanishTimer -= Time.fixedDeltaTime;

                    if (vanishTimer <= 0f)
                    {
                        vanishTimer = 0f;
                        if (_body)
                        {
                            _body.isKinematic = true;
                        }
                        this.enabled = false;
                        gameObject.SetActive(false);
                        if (_renderer)
                        {
                            _renderer.enabled = false;
                        }
                    }
                }
            }
        }
    }
}
