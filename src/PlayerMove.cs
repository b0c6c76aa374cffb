/*
 * Moves a physics body by key presses, greys its material by vertical speed, and reports its
 * position and that speed amount to sc each frame. While its trigger overlaps a collider, it
 * converts the offset from pc's grid origin into grid units, has pc create planes there and
 * recolours the camera background through RainbowMoad. A "sieve" contact also resets the synth,
 * and "ceiling" is ignored.
 */
using UnityEngine;

public class PlayerMove : MonoBehaviour
{
    public PlaneCreator pc;
    public MainScript sc;
    public Rigidbody rb;
    public Camera cam;
    private ParticleSystem particles;
    public GameObject player;
    private Vector3 posdiffscaled;
    private float posdiffinc;
    public float amount;
    public float forceAmount = 2.5f;

    // Start is called before the first frame update
    void Start()
    {
        // Overwrites any inspector-assigned body and object with this object's own, so forces and
        // reported positions refer to itself.
        this.rb = GetComponent<Rigidbody>();
        this.player = this.gameObject;
        this.posdiffscaled = new Vector3(0,0,0);
    }

    // Update is called once per frame
    void Update()
    {
        // Sends the amount computed in the previous frame, since it is only recalculated further
        // down.
        this.sc.broadcast_player_pos(player.transform.localPosition.x,player.transform.localPosition.y,player.transform.localPosition.z,this.amount);

        // The else-if chain applies at most one impulse per frame, so if two keys go down together
        // the earlier one in this list wins.
        if(Input.GetKeyDown(KeyCode.UpArrow)) {
            rb.AddForce(Vector3.forward *forceAmount, ForceMode.Impulse);
            
        }
        else if(Input.GetKeyDown(KeyCode.DownArrow)) {
            rb.AddForce(Vector3.back *forceAmount, ForceMode.Impulse);
        }
        else if(Input.GetKeyDown(KeyCode.LeftArrow)) {
            rb.AddForce(Vector3.left *forceAmount, ForceMode.Impulse);
        }
        else if(Input.GetKeyDown(KeyCode.RightArrow)) {
            rb.AddForce(Vector3.right *forceAmount, ForceMode.Impulse);
        }
        else if(Input.GetKeyDown(KeyCode.Space)) {
            rb.AddForce(Vector3.up *forceAmount, ForceMode.Impulse);
        }
        else if(Input.GetKeyDown(KeyCode.LeftShift)) {
            rb.AddForce(Vector3.down *forceAmount, ForceMode.Impulse);
        }
        
        // Scales vertical speed into the range 0 to 128. A vertical velocity of -40 gives 70,
        // about 0.55 grey below. A vertical velocity of 80 gives 140, which is clamped to 128,
        // full white.
        this.amount = Mathf.Min(Mathf.Abs(this.rb.velocity.y*1.75f),128f);
        GetComponent<MeshRenderer>().material.SetColor("_Color", new Color(this.amount/128f,this.amount/128f,this.amount/128f, 1));
        GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", new Color(this.amount/128f,this.amount/128f,this.amount/128f, 1));
        
    }

    void OnTriggerStay(Collider other) {
        GameObject collisionObject = other.gameObject;
        string objName = collisionObject.name;
        // Grid origin in world units: the level index times the per-step increment on each axis.
        Vector3 xyzLevelTotal = Vector3.Scale(pc.xyzLevel, pc.xyzInc);
        if (objName == "sieve") {
            Vector3 posdiff = (player.transform.position - xyzLevelTotal);
            // Divides each axis by its increment times the plane object's scale; an x offset of 6
            // with increment 2 and scale 1.5 gives 2 grid units.
            this.posdiffscaled = new Vector3(posdiff.x/(pc.xyzInc.x * this.pc.transform.localScale.x), posdiff.y/(pc.xyzInc.y * this.pc.transform.localScale.y), posdiff.z/(pc.xyzInc.z * this.pc.transform.localScale.z));
            this.posdiffinc = posdiff.magnitude/pc.xyzInc.magnitude;
            Color planeColor = pc.daddy_plane.GetComponent<Renderer>().material.color;
            this.pc.createPlanes(posdiffscaled,planeColor);
            cam.GetComponent<RainbowMoad>().SetColor(Color.white);
            this.sc.reset_synth();
            return;
        }
        else if (objName == "ceiling") {
            return;
        }
        else if (objName != "0") {
            this.sc.hitPlane(objName,amount);
            Vector3 posdiff = (collisionObject.transform.position - xyzLevelTotal);
            
            this.posdiffscaled = new Vector3(posdiff.x/(pc.xyzInc.x * this.pc.transform.localScale.x), posdiff.y/(pc.xyzInc.y * this.pc.transform.localScale.y), posdiff.z/(pc.xyzInc.z * this.pc.transform.localScale.z));
            this.posdiffinc = posdiff.magnitude/pc.xyzInc.magnitude;

            Color planeColor = collisionObject.GetComponent<Renderer>().material.color;
            this.pc.createPlanes(posdiffscaled,planeColor);
            cam.GetComponent<RainbowMoad>().SetColor(planeColor);
        }
        
        // Reached only by hit planes and objects named "0", since sieve and ceiling return earlier
        // and stay visible.
        collisionObject.GetComponent<MeshRenderer>().enabled = false;
    }
}
