/*
 * Shows a preview mesh where a held object would be placed and colors it by whether placement is
 * allowed. A trigger box on the preview mesh records any non-trigger collider touching it, and a
 * short timer clears that record once contact stops. Other code sets the mesh, resizes the box and
 * can force placement on.
 */
using UnityEngine;

public class ReleaseGuide : MonoBehaviour
{
    [Header("Status")]
    [SerializeField] GameObject stayObj = null;
    [SerializeField] bool isForceEnable = false;
    [SerializeField] Color enableColor = Color.green;
    [SerializeField] Color disableColor = Color.red;
    [Header("Settings")]
    [SerializeField] GameObject guideMeshObj = null;
    BoxCollider col = null;
    MeshFilter meshFilter = null;
    MeshRenderer meshRenderer = null;

    float stayTimeRemain = 0;

    const float STAY_TIME = 0.06f;

    public bool IsEnableRelease
    {
        get
        {
            if (isForceEnable) return true;
            // Placement is refused when the guide sits at least 0.1 above the main camera;
            // otherwise it is allowed only when nothing overlaps.
            if (transform.position.y >= Camera.main.transform.position.y + 0.1f) return false;
            return stayObj == null;
        }
    }
    void Start()
    {
        meshFilter = guideMeshObj.GetComponent<MeshFilter>();
        meshRenderer = guideMeshObj.GetComponent<MeshRenderer>();
        col = guideMeshObj.GetComponent<BoxCollider>();
    }

    void Update()
    {
        // The box only detects overlaps while a mesh is assigned.
        if (col != null) col.enabled = meshFilter.sharedMesh != null;

        // OnTriggerStay resets this timer on each physics step, so stayObj clears about 0.06 s
        // after the last overlap ends.
        if (stayTimeRemain > 0)
        {
            stayTimeRemain -= Time.deltaTime;
            if (stayTimeRemain <= 0)
            {
                stayTimeRemain = 0;
                stayObj = null;
            }
        }
        meshRenderer.sharedMaterial.color = IsEnableRelease ? enableColor : disableColor;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.isTrigger) return;
        stayObj = other.gameObject;
        stayTimeRemain = STAY_TIME;
    }

    void OnTriggerStay(Collider other)
    {
        if (other.isTrigger) return;
        stayObj = other.gameObject;
        stayTimeRemain = STAY_TIME;
    }

    public void ResetBoxColSize()
    {
        // Components are fetched here as well because this can run before Start. The method
        // reactivates the box object and sizes it to 90% of the mesh bounds, e.g. 1x2x1 becomes
        // 0.9x1.8x0.9.
        if (col == null) col = guideMeshObj.GetComponent<BoxCollider>();
        if (meshFilter == null) meshFilter = guideMeshObj.GetComponent<MeshFilter>();
        if (meshFilter.sharedMesh == null) return;
        col.gameObject.SetActive(true);
        Bounds bounds = meshFilter.sharedMesh.bounds;
        col.center = bounds.center;
        col.size = new Vector3(bounds.size.x * 0.9f, bounds.size.y * 0.9f, bounds.size.z * 0.9f);
        col.isTrigger = true;
    }

    /// <summary>
    /// Narrows the box to half width and half depth while keeping 90% of the height; Start or
    /// ResetBoxColSize must already have set meshFilter and col.
    /// </summary>
    public void SetSmallBoxSize()
    {
        Bounds bounds = meshFilter.sharedMesh.bounds;
        col.center = bounds.center;
        col.size = new Vector3(bounds.size.x * 0.5f, bounds.size.y * 0.9f, bounds.size.z * 0.5f);
        col.isTrigger = true;
    }

    public void DisableCol()
    {
        // The collider sits on guideMeshObj, so this hides the preview mesh as well;
        // ResetBoxColSize turns it back on.
        col.gameObject.SetActive(false);
    }

    public void SetMesh(Mesh mesh)
    {
        if (meshFilter.sharedMesh != mesh) meshFilter.sharedMesh = mesh;
    }

    public void SetIsForceEnable(bool value)
    {
        isForceEnable = value;
    }
}
