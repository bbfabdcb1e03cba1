/*
 * Zooms a camera onto a pet: ZoomTo animates the zoom field along a curve, and Update, whenever
 * zoom differs from the last applied value, sets the orthographic size to zoom and moves the
 * camera toward the pet in proportion to how far it is zoomed in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ZoomToPet : MonoBehaviour
{
    public Camera cam;
    public Pet pet;
    public Vector3 offset = new Vector3(0f, (-100f), 0f);
    [Range(0.33f, 1f)]
    public float zoom = 1f;
    private float last = 1f;
    public AnimationCurve curve;
    public float duration = 0.3f;

    // Use this for initialization
    void Start()
    {
        if (cam == null)
        {
            cam = GetComponent<Camera>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (pet != null && zoom != last)
        {
            last = zoom;

            // Maps zoom 1 to 0 and 0.33 to 1; e.g. zoom 0.665 gives 0.335 / 0.67 = 0.5, placing
            // the camera at half of the pet-plus-offset local position.
            float InverseZoom = (1f - zoom) / (1f - (0.33f));

            cam.transform.position = pet.transform.position;
            float x = cam.transform.localPosition.x;
            float y = cam.transform.localPosition.y;

            x = (x + offset.x) * InverseZoom;
            y = (y + offset.y) * InverseZoom;

            cam.transform.localPosition = new Vector3(x, y, 0f);

            cam.orthographicSize = zoom;
        }
    }

    [ContextMenu("Zoom In")]
    public void ZoomIn()
    {
        if (pet != null)
        {
            ZoomTo(pet, 0.333f);
        }
    }

    [ContextMenu("Zoom Out")]
    public void ZoomOut()
    {
        if (pet != null)
        {
            ZoomTo(pet, 1f);
        }
    }

    public void ZoomTo(Pet pet, float zoom)
    {
        // Stopping earlier coroutines keeps two zooms from running at once; the new one starts
        // from the current zoom value, so an interrupted zoom continues without a jump.
        StopAllCoroutines();

        this.pet = pet;
        StartCoroutine(Zooming(this.zoom, zoom, duration, 0f));
    }

    public IEnumerator Zooming(float from, float to, float dur, float pass = 0f)
    {
        WaitForEndOfFrame eof = new WaitForEndOfFrame();

        float start = Time.time;
        float end = start + dur;
        float lerp = 0f;

        zoom = from;

        while (Time.time < end)
        {
            lerp = Mathf.InverseLerp(start, end, Time.time);
            lerp = curve.Evaluate(lerp);
            zoom = Mathf.Lerp(from, to, lerp);

            yield return eof;
        }

        zoom = to;
    }
}
