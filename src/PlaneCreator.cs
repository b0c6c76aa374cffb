/*
 * Builds a tree of planes under a root placed at xyzLevel scaled by xyzInc, and rebuilds it each
 * time createPlanes is called. createPlanes tears down the old tree, shifts the level, passes it
 * to the MainScript on sphere_obj, places the root, and starts five coroutines with different
 * sideways skews. Each coroutine waits 0.15 s, then adds up to four children under its parent and
 * recurses one level deeper. All coroutines share existingXYZ and plane_children, so no two planes
 * take the same world position and every plane can be destroyed later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlaneCreator : MonoBehaviour
{
    public GameObject plane_prefab;
    public GameObject particle_prefab;
    public GameObject sieve_prefab;

    public GameObject daddy_plane;

    public Vector3 xyzLevel;
    public Vector3 xyzInc = new Vector3(6, 3, 6);

    public GameObject sphere_obj;
    private MainScript sc;

    [SerializeField] private Camera cam;

    /// <summary>
    /// Number of child levels below the root: the root's coroutines start at 1 and stop once the
    /// depth passes 3.
    /// </summary>
    private int MAX_ITERATIONS = 3;

    /// <summary>
    /// Every offset steps one unit down on y. The straight set is used at odd depths and the
    /// diagonal set at even depths.
    /// </summary>
    private Vector3[] child_offsets = {new Vector3(-1, -1, 0), new Vector3(1, -1, 0), new Vector3(0, -1, -1), new Vector3(0, -1, 1)};
    private Vector3[] diagonal_child_offsets = {new Vector3(-1, -1, -1), new Vector3(1, -1, 1),new Vector3(1, -1, -1), new Vector3(-1, -1, 1)};

    public Color[] colors;

    private List<GameObject> plane_children = new List<GameObject>();
    private List<Vector3> existingXYZ = new List<Vector3>();

    // Start is called before the first frame update
    void Start()
    {
        sc = sphere_obj.GetComponent<MainScript>();
        createPlanes(new Vector3(0, 0, 0), Color.black);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void destroyPlanes () {
        // stop growing the old tree, whose planes are destroyed below
        StopAllCoroutines();
        foreach (GameObject plane_child in plane_children) {
            Destroy(plane_child);
        }
        Destroy(daddy_plane);
        // Clearing the positions lets the next tree reuse the same spots.
        existingXYZ.Clear();
        plane_children.Clear();
    }

    public void createPlanes(Vector3 dXYZ, Color basecolor) {
        // destroy planes before creating new ones
        destroyPlanes();

        // The level accumulates, so dXYZ is a relative step from the previous level.
        xyzLevel += dXYZ;
        sc.updateXYZ(xyzLevel, dXYZ);

        daddy_plane = Instantiate(plane_prefab);
        daddy_plane.GetComponent<Renderer>().material.color = basecolor;
        daddy_plane.name = "0";
        // For example, level (1,-2,0) with xyzInc (6,3,6) puts the root at (6,-6,0).
        Vector3 root_position = Vector3.Scale(xyzLevel, xyzInc);
        daddy_plane.transform.position = root_position;
        existingXYZ.Add(root_position);
        plane_children.Add(daddy_plane);

        // vary the skew based on cardinality
        StartCoroutine(createChildren(daddy_plane, new Vector3(0, 0, 0)));
        StartCoroutine(createChildren(daddy_plane, new Vector3(10, 0, 0)));
        StartCoroutine(createChildren(daddy_plane, new Vector3(-10, 0, 0)));
        StartCoroutine(createChildren(daddy_plane, new Vector3(0, 0, 10)));
        StartCoroutine(createChildren(daddy_plane, new Vector3(0, 0, -10)));


        GameObject sieve = Instantiate(sieve_prefab);
        sieve.transform.parent = daddy_plane.transform;
        sieve.transform.localPosition = new Vector3(0, -200, 0);
        sieve.name = "sieve";
    }

    private Vector3 ModifyScale(Vector3 xyzInc, Vector3 xyzLevel) {
        float originalY = Mathf.Abs(xyzLevel.y);

        Vector3 newVec = xyzInc;

        // The factor is 1 plus |y| mod 4. For y = 5 the factor is 2, so (6,3,6) becomes
        // (24,48,24).
        float scaleX = (1 + (originalY % 4)) * 2;
        float scaleY = (1 + (originalY % 4)) * 8;
        float scaleZ = (1 + (originalY % 4)) * 2;

        newVec.x *= scaleX;
        newVec.y *= scaleY;
        newVec.z *= scaleZ;

        return newVec;
    }

    IEnumerator createChildren(GameObject parent, Vector3 skew, int curr_iteration = 1) {
        yield return new WaitForSeconds(0.15f);
        // Children are grown only under a parent that is still active, and only down to
        // MAX_ITERATIONS.
        if (parent.activeInHierarchy && curr_iteration <= MAX_ITERATIONS) {
            for (int i = 0; i < child_offsets.Length ; i++) {
                GameObject child_plane = Instantiate(plane_prefab);
                // Index i runs from 0 to 3, so colors needs at least four entries.
                child_plane.GetComponent<Renderer>().material.SetColor("_Color", colors[i]);

                Vector3 child_offset;
                if (curr_iteration % 2 != 0) {
                    child_offset = child_offsets[i] + skew;
                } else {
                    child_offset = diagonal_child_offsets[i] + skew;
                }

                // Each plane's name is its index in plane_children at creation, following the
                // root's "0".
                child_plane.name = plane_children.Count.ToString();

                // The scale is recomputed from the current xyzLevel each time a child is made.
                Vector3 adjustedXYZInc = ModifyScale(xyzInc, xyzLevel);

                Vector3 newvec = Vector3.Scale(child_offset, adjustedXYZInc);
                child_plane.transform.parent = parent.transform;
                child_plane.transform.localPosition = newvec;

                // The child is placed in its parent's local space, then its world position is read
                // back for the duplicate check.
                Vector3 child_position = child_plane.transform.position;

                // A child that lands on the root or on an occupied spot is destroyed and not
                // recursed into.
                if (child_plane.transform.position == daddy_plane.transform.position || existingXYZ.Contains(child_position)) {
                    Destroy(child_plane);
                    continue;
                }
                else {
                    existingXYZ.Add(child_position);
                    plane_children.Add(child_plane);
                }

                StartCoroutine(createChildren(child_plane, new Vector3(0, 0, 0), curr_iteration+1));
            }
        }
    }
}
