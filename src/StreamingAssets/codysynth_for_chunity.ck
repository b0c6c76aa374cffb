// The game's synth. MainScript drives it through Chunity: a note for each plane the ball passes,
// shaped all the time by the ball's position and vertical speed.
global int plane_id;
global int chunity_amount;
global float ball_xpos, ball_ypos, ball_zpos, ball_yvel;
global Event collision;
global Event reset_event;
global string recent_plane_string;

SawOsc osc => LPF filter => ADSR env => Pan2 pan => dac;
env.set(5::ms, 200::ms, 0.6, 500::ms);
"" => recent_plane_string;

// Pitch follows the plane's id, loudness the hit strength (0..128).
fun void hits()
{
    while (true) {
        collision => now;
        Std.mtof(36 + plane_id % 48) => osc.freq;
        chunity_amount / 128.0 => osc.gain;
        env.keyOn();
        "plane " + plane_id + " hit " + chunity_amount => recent_plane_string;
    }
}

fun void resets()
{
    while (true) {
        reset_event => now;
        env.keyOff();
        "" => recent_plane_string;
    }
}

spork ~ hits();
spork ~ resets();

// Speed opens the filter, height sets its resonance and the ball's x and z pan the note.
while (true) {
    300 + ball_yvel * 60 => filter.freq;
    1 + ball_ypos % 8 => filter.Q;
    Math.sin(ball_xpos - ball_zpos) => pan.pan;
    5::ms => now;
}
