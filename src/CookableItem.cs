/*
 * Tracks how long an item has cooked and turns that time into a cook rate, which drives a shader
 * property, a status parameter and the ingredient's ready flag. When the item is released, it
 * casts a short ray downward to find a cooking area of the same type and registers with it.
 * Grabbing the item removes it from that area. The area switches cooking on and off through
 * StartCooking and StopCooking, and Update advances time only while cooking is on, starting or
 * stopping the effect and audio to match. Fried items also report oil dirtiness to their area on
 * every frame they cook.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Serialization;

public class CookableItem : MonoBehaviour
{
    public enum CookingType
    {
        None,
        Grill,
        Fry,
    }

    [Header("Status")]
    [SerializeField]
    private ObscuredBool isCooking = false;
    [SerializeField]
    private ObscuredFloat currentCookTime = 0.0f;
    [SerializeField]
    protected ObscuredFloat currentCookRate = 0.0f;

    [Header("Renderer")]
    [SerializeField]
    private MeshRenderer[] targetRenderers;
    [SerializeField]
    private ParticleSystem cookingEffect;
    [SerializeField]
    private AudioSource cookingAudioSource;

    [Header("Cooking Settings")]
    [SerializeField]
    private CookingType cookingType = CookingType.Grill;
    [SerializeField]
    private ObscuredFloat bestCookTime = 10.0f;
    [SerializeField]
    private ObscuredFloat maxCookTime = 20.0f;

    [Header("Msg Settings")]
    [SerializeField]
    private string undercookedMsgKey = "msg.undercooked_grill";
    [SerializeField]
    private string overcookedMsgKey = "msg.overcooked_grill";

    private ItemStatus itemStatus;
    private IngredientPiece ingredientPiece;
    protected GrabbableItem grabbableItem;

    private CookingAreaBase currentCookingArea;

    private MaterialPropertyBlock matPropBlock;

    /// <summary>
    /// The good window is 0.95 to 1.3 inclusive. BadCookMsgKey and UpdateReadyMsg use the same two
    /// boundaries, so the three always agree.
    /// </summary>
    public bool IsGoodCookRate => currentCookRate >= NEED_GRILL_RATE && currentCookRate <= OVER_GRILL_RATE;

    public string BadCookMsgKey
    {
        get
        {
            if (currentCookRate < NEED_GRILL_RATE)
            {
                return undercookedMsgKey;
            }
            if (currentCookRate > OVER_GRILL_RATE)
            {
                return overcookedMsgKey;
            }
            // An empty key means the rate is inside the good window.
            return string.Empty;
        }
    }

    /// <summary>
    /// This is true as soon as any cooking time has built up, even if the item is still
    /// undercooked.
    /// </summary>
    public bool IsCooked => currentCookTime > 0.0f;

    protected const float NEED_GRILL_RATE = 0.95f;
    private const float OVER_GRILL_RATE = 1.3f;

    /// <summary>
    /// The ray starts 0.01 above the pivot and is 0.02 long, so it reaches only 0.01 below the
    /// pivot. An area's collider must lie within that band to be found.
    /// </summary>
    public const float RAY_OFFSET_Y = 0.01f;
    public const float RAY_LENGTH = 0.02f;

    private static readonly int GrillRateShaderID = Shader.PropertyToID("_GrillRate");

    protected virtual void Awake()
    {
        matPropBlock = new MaterialPropertyBlock();

        itemStatus = GetComponent<ItemStatus>();
        ingredientPiece = GetComponent<IngredientPiece>();
        grabbableItem = GetComponent<GrabbableItem>();

        // Param1 holds the cook rate as percentage text. It starts at "0" before any cooking.
        itemStatus.Param1 = "0";
        // Pushes the initial zero rate so the shader and the ready flag begin in the undercooked
        // state.
        UpdateShader();
        UpdateReadyMsg();
    }

    private void OnEnable()
    {
        if (grabbableItem != null)
        {
            grabbableItem.OnGrabbed += HandleGrabbed;
            grabbableItem.OnReleased += HandleReleased;
        }
        // Runs the release check on enable, so an item that becomes enabled while resting on an
        // area registers without being dropped first.
        HandleReleased();
    }

    private void OnDisable()
    {
        if (grabbableItem != null)
        {
            grabbableItem.OnGrabbed -= HandleGrabbed;
            grabbableItem.OnReleased -= HandleReleased;
        }
    }

    private void Update()
    {
        if (isCooking)
        {
            Cooking(Time.deltaTime);

            if (cookingEffect != null && !cookingEffect.isPlaying)
            {
                cookingEffect.Play();
            }

            if (cookingAudioSource != null && !cookingAudioSource.isPlaying)
            {
                cookingAudioSource.Play();
            }
        }
        else
        {
            if (cookingEffect != null && cookingEffect.isPlaying)
            {
                cookingEffect.Stop();
            }

            if (cookingAudioSource != null && cookingAudioSource.isPlaying)
            {
                cookingAudioSource.Stop();
            }
        }
    }

    private void HandleReleased()
    {
        // Leaves any previous area before searching, so the item is never listed in two areas.
        RemoveFromCookingArea();

        if (Physics.Raycast(transform.position + (Vector3.up * RAY_OFFSET_Y), Vector3.down, out RaycastHit hit, RAY_LENGTH))
        {
            if (hit.collider.TryGetComponent(out CookingAreaBase cookingArea))
            {
                // On a type mismatch the item stays unregistered and never cooks.
                if (cookingArea.CookingType != cookingType)
                {
                    return;
                }

                cookingArea.AddItem(this);
                currentCookingArea = cookingArea;
            }
        }
    }

    private void HandleGrabbed()
    {
        RemoveFromCookingArea();
    }

    public void RemoveFromCookingArea()
    {
        if (currentCookingArea != null)
        {
            currentCookingArea.RemoveItem(this);
            currentCookingArea = null;
        }
    }

    private void Cooking(float deltaTime)
    {
        // Cooking ends for good at maxCookTime. Only isCooking is cleared, and the item stays in
        // the area's list.
        if (currentCookTime >= maxCookTime)
        {
            isCooking = false;
            return;
        }

        currentCookTime += deltaTime;

        if (cookingType == CookingType.Fry)
        {
            // This assumes an area is set whenever frying runs. A fry area passes the amount on to
            // its fryer.
            currentCookingArea.AddOilDirtyness(deltaTime);
        }

        // Example with best 10 and max 20: at 5 s the rate is 0.5, at 10 s it is 1.0, and at 16 s
        // it is 1 + 6/10 = 1.6, which is overcooked. The good window therefore runs from 9.5 s to
        // 13 s.
        float cookRate;
        if (currentCookTime < bestCookTime)
        {
            cookRate = currentCookTime / bestCookTime;
        }
        else
        {
            float timeOverRate = currentCookTime - bestCookTime;
            float deltaCookRateInBestToMax = maxCookTime - bestCookTime;
            cookRate = 1.0f + (timeOverRate / deltaCookRateInBestToMax);
        }
        // At maxCookTime the formula reaches 2.0, and the clamp keeps the rate within 0 to 2.
        cookRate = Mathf.Clamp(cookRate, 0.0f, 2.0f);

        // Skips the shader, status and ready updates on frames where the rate has not visibly
        // changed.
        if (!Mathf.Approximately(currentCookRate, cookRate))
        {
            currentCookRate = cookRate;

            // For example, a rate of 0.953 becomes "95".
            itemStatus.Param1 = (currentCookRate * 100.0f).ToString("F0");

            UpdateShader();
            UpdateReadyMsg();
        }
    }

    private void UpdateReadyMsg()
    {
        if (ingredientPiece == null)
        {
            return;
        }

        if (currentCookRate < NEED_GRILL_RATE)
        {
            ingredientPiece.IsReady = false;
            ingredientPiece.NotReadyMsgKey = undercookedMsgKey;
        }
        else if (currentCookRate > OVER_GRILL_RATE)
        {
            ingredientPiece.IsReady = false;
            ingredientPiece.NotReadyMsgKey = overcookedMsgKey;
        }
        else
        {
            ingredientPiece.IsReady = true;
            ingredientPiece.NotReadyMsgKey = string.Empty;
        }
    }

    private void UpdateShader()
    {
        if (targetRenderers == null)
        {
            return;
        }

        if (targetRenderers.Length == 0)
        {
            return;
        }

        foreach (var renderer in targetRenderers)
        {
            if (renderer == null)
            {
                continue;
            }

            // Reads the existing block first, so other properties already set on the renderer are
            // kept.
            renderer.GetPropertyBlock(matPropBlock);
            matPropBlock.SetFloat(GrillRateShaderID, currentCookRate);
            renderer.SetPropertyBlock(matPropBlock);
        }
    }

    /// <summary>
    /// Subclasses override StopCooking to swap sounds. Both methods are called by the cooking area.
    /// </summary>
    public virtual void StartCooking()
    {
        isCooking = true;
    }

    public virtual void StopCooking()
    {
        isCooking = false;
    }

    /// <summary>
    /// Draws the same ray that HandleReleased casts, so the detection band can be seen in the
    /// editor.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Vector3 start = transform.position + (Vector3.up * RAY_OFFSET_Y);
        Gizmos.DrawLine(start, start + (Vector3.down * RAY_LENGTH));
    }
}
