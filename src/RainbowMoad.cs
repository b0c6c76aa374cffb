/*
 * Sets the referenced camera's background colour, either to a given colour or by stepping through
 * a serialized list.
 */
using UnityEngine;

public class RainbowMoad : MonoBehaviour
{
    [SerializeField] private Color[] myColors;
    [SerializeField] private GameObject StemScriptObj;
    [SerializeField] private Camera cam;
    private int colorIndex;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    
    public void CycleColor()
    {
      cam.backgroundColor = myColors[colorIndex];
      colorIndex++;
      // Wraps to zero after the last entry, so three colours cycle 0, 1, 2, 0.
      colorIndex = colorIndex >= myColors.Length ? 0 : colorIndex;
    }

    public void SetColor(Color c)
    {
        cam.backgroundColor = c;
    }
}
