using UnityEngine;

using TMPro;

public class MainScript : MonoBehaviour
{
    public ChuckSubInstance chuck;
    private ChuckStringSyncer myStrSyncer;
    public GameObject player_obj;
    // serialize text
    public GameObject textobj;

    long current_synthnum = 1;
    private int TOTAL_SYNTHS = 4;
    private int TOTAL_SNARES = 5;
    private int TOTAL_PULSEDRUMS = 3;
    private int TOTAL_WINDSHIELDS = 6;

    long current_snarenum = 0;
    long current_pulsedrum = 0;
    long current_windshield = 0;

    private float xLevel;
    private float yLevel;
    private float zLevel;



    // Start is called before the first frame update
    void Start()
    {
        chuck.RunFile("codysynth_for_chunity.ck", true);

        // Rather than polling the "chuck.GetString" action, a better way to receive string
        // data from chuck is StringSync. Here we attach a ChuckStringSyncer
        // component to our object and subscribe to updates to the chuck string
        // variable "recent_plane_string".
        myStrSyncer = gameObject.AddComponent<ChuckStringSyncer>();
        myStrSyncer.SyncString(chuck, "recent_plane_string");

        // Refreshes the on-screen label from the synced string ten times a second.
        InvokeRepeating("update_text", 0.0f, 0.1f);
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void updateXYZ (Vector3 xyzLevel, Vector3 dXYZ) {
        this.xLevel = xyzLevel.x;
        this.yLevel = xyzLevel.y;
        this.zLevel = xyzLevel.z;

        float dX = dXYZ.x;

        if (dX > 1) {
            dX = 1;
        }
        if (dX < -1) {
            dX = -1;
        }
    }

    public void hitPlane (string name, float amount) {
        int id = -1;
        int.TryParse(name, out id);

        if (id != -1) {
            // Clamps the hit strength to 0..128, and it is then rounded: 130.6 becomes 128 and
            // 12.4 becomes 12.
            if (amount > 128f) {
                amount = 128;
            }

            if (amount < 0f) {
                amount = 0;
            }

            // Both values are set before the event fires, so the ChucK side reads this hit's id
            // and amount.
            chuck.SetInt("plane_id", id);
            chuck.SetInt("chunity_amount", Mathf.RoundToInt(amount));
            chuck.BroadcastEvent("collision");
        }
    }

    public void update_text() {
        textobj.GetComponent<TextMeshProUGUI>().text = myStrSyncer.GetCurrentValue();
    }

    public void reset_synth() {
        chuck.BroadcastEvent("reset_event");
    }

    public void broadcast_player_pos (float x_pos, float y_pos, float z_pos, float y_vel) {
        // Only magnitudes are sent, so mirrored positions give the same values. Velocity is capped
        // at 127 but has no lower bound.
        x_pos = Mathf.Abs(x_pos);
        y_pos = Mathf.Abs(y_pos);
        z_pos = Mathf.Abs(z_pos);
        y_vel = Mathf.Min(y_vel, 127);

        chuck.SetFloat("ball_xpos", x_pos);
        chuck.SetFloat("ball_ypos", y_pos);
        chuck.SetFloat("ball_zpos", z_pos);
        chuck.SetFloat("ball_yvel", y_vel);
    }
}
