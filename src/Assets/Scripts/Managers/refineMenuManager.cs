/*
 * Runs one refining station. Each timed cycle takes a fixed ratio of input items from the input
 * slot and adds one output item to the output slot. In fuel mode, each cycle also spends one of
 * the processes that a unit of the required resource provides. StartRefining checks amounts and
 * output space, locks the stacks against dragging and starts SpawnResourcesCoroutine on the HUD
 * manager. Each cycle fills both progress bars over waitTime, then removes input, adds output and,
 * in fuel mode, spends fuel. The loop ends when input, output space or processes run out; it then
 * unlocks the stacks and raises a HUD notification at buildingPosition.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(ProgressbarTimerManager))]
public class refineMenuManager : MonoBehaviour
{
    private InventoryManager inventoryManager;
    [SerializeField] private GameObject inputSlot;
    [SerializeField] private GameObject outputSlot;
    [SerializeField] private TMP_Text ratioText;
    [SerializeField] private TMP_Text item1Text;
    [SerializeField] private TMP_Text item2Text;
    [SerializeField] private TMP_Text requiredItemtext;
    [SerializeField] private GameObject inventoryItemPrefab;
    [SerializeField] private GameObject requiredItemSlot;
    private ProgressbarTimerManager progressbarTimerManager;
    public SpawnPointUiManager BuildingProgressBar;
    public Item refinableItem;
    public Item outputItem;
    public float waitTime;
    public InventoryItem refiningItem;
    public bool needCoal;
    /// <summary>
    /// Cleared by StartRefining and by each cycle, and set again once the refining loop ends.
    /// </summary>
    public bool finished = true;
    private TMP_Text processCountText;
    public InventoryItem RequiredResource;
    /// <summary>
    /// Cycles left before the current unit of required resource is used up; the fuel-mode loop
    /// stops at 0, so it must be positive before refining starts.
    /// </summary>
    public int numberOfProcesses;
    HUDManager hUDManager;
    public Vector3 buildingPosition;

    void Start()
    {
        hUDManager = FindObjectOfType<HUDManager>();
        if (!hUDManager)
        {
            Debug.LogError("hUDManager not found");
        }
        inventoryManager = FindObjectOfType<InventoryManager>();
        if (!inventoryManager)
        {
            Debug.LogError("inventoryManager not found");
        }
        // A ratio of 3 shows as "3 : 1": three inputs per output.
        if (Constants.baseResourceRefineRatio.ContainsKey(refinableItem.name))
        {
            ratioText.text = Constants.baseResourceRefineRatio[refinableItem.name].ToString() + " : 1";
        }
        if (Constants.baseResourceWaitTime.ContainsKey(refinableItem.name))
        {
            waitTime = Constants.baseResourceWaitTime[refinableItem.name];
        }
        else
        {
            // With -1 the timing loop never runs, so each cycle completes at once without yielding
            // a frame.
            waitTime = -1;
        }
        progressbarTimerManager = gameObject.GetComponent<ProgressbarTimerManager>();
        if (!progressbarTimerManager)
        {
            Debug.LogError("progressbarTimerManager not found");
        }
        if (needCoal)
        {
            var texts = gameObject.GetComponentsInChildren<TMP_Text>();
            for (int i = 0; i < texts.Length; i++)
            {
                // Only a text object named ProcessCount is used, and only in fuel mode.
                if (texts[i].gameObject.name == "ProcessCount" && texts[i].gameObject.transform.IsChildOf(gameObject.transform))
                {
                    processCountText = texts[i];
                    break;
                }
            }
        }
        item1Text.text = refinableItem.name;
        item2Text.text = outputItem.name;
        if (requiredItemtext)
        {
            requiredItemtext.text = "Wood/Coal";
        }
    }


    public void ChangeRequiredResourceText()
    {
        if (RequiredResource && processCountText)
        {
            // Shows how many cycles one unit of the placed resource lasts, looked up by item name;
            // the dictionary indexer throws if the name has no entry.
            processCountText.text = Constants.refineResourceRequiredResourceProcessCount[RequiredResource.item.name].ToString();
        }
    }

    public void StartRefining(InventoryItem item)
    {
        refiningItem = item;
        // Needs a ratio entry for the refinable item; the indexer throws without one.
        var neededBaseResourceCount = Constants.baseResourceRefineRatio[refinableItem.name];
        finished = false;
        var outputItemObject = outputSlot.GetComponentInChildren<InventoryItem>();

        if (item)
        {
            if (!needCoal)
            {
                if (outputItemObject)
                {
                    // The output must have room for one more item and the input must cover one
                    // full ratio; otherwise the input is unlocked and nothing starts.
                    if (item.count >= neededBaseResourceCount && outputItemObject.count + 1 <= Constants.maxItemCount)
                    {
                        // Hosted on the HUD manager, so the loop keeps running when this menu's
                        // object is deactivated.
                        hUDManager.StartCoroutine(SpawnResourcesCoroutine());
                    }
                    else
                    {
                        refiningItem.canBeDragged = true;
                    }
                }
                else if (!outputItemObject && item.count >= neededBaseResourceCount)
                {
                    hUDManager.StartCoroutine(SpawnResourcesCoroutine());
                }
                else
                {
                    refiningItem.canBeDragged = true;
                }
            }
            else
            {
                if (RequiredResource)
                {
                    if (outputItemObject)
                    {
                        if (item.count >= neededBaseResourceCount && outputItemObject.count + 1 <= Constants.maxItemCount)
                        {
                            // Both stacks stay locked until the coroutine finishes and unlocks
                            // them.
                            RequiredResource.canBeDragged = false;
                            refiningItem.canBeDragged = false;
                            hUDManager.StartCoroutine(SpawnResourcesCoroutine());
                        }
                        else
                        {
                            RequiredResource.canBeDragged = true;
                            refiningItem.canBeDragged = true;
                        }
                    }
                    else if (!outputItemObject && item.count >= neededBaseResourceCount)
                    {
                        RequiredResource.canBeDragged = false;
                        refiningItem.canBeDragged = false;
                        hUDManager.StartCoroutine(SpawnResourcesCoroutine());
                    }
                    else
                    {
                        RequiredResource.canBeDragged = true;
                        refiningItem.canBeDragged = true;
                    }
                }
                else
                {
                    // Fuel mode without a required resource starts nothing and just unlocks the
                    // input.
                    if (refiningItem)
                    {
                        refiningItem.canBeDragged = true;
                    }
                }

            }

        }
        else
        {
            // With no item given, whatever stacks remain are unlocked.
            if (RequiredResource)
            {
                RequiredResource.canBeDragged = true;

            }
            if (refiningItem)
            {
                refiningItem.canBeDragged = true;
            }
        }

    }


    void RemoveBaseResource()
    {

        var neededBaseResourceCount = Constants.baseResourceRefineRatio[refinableItem.name];
        var refineItemObject = inputSlot.GetComponentInChildren<InventoryItem>();

        if (refineItemObject)
        {
            // With a ratio of 3, a stack of 7 drops to 4; a stack of exactly 3 is destroyed and
            // refiningItem is cleared, which ends the loop.
            if (refineItemObject.count > neededBaseResourceCount)
            {
                refineItemObject.count -= neededBaseResourceCount;
                refineItemObject.RefreshCount();
            }
            else if (refineItemObject.count == neededBaseResourceCount)
            {
                Destroy(refineItemObject.gameObject);
                refiningItem = null;
            }
        }

    }

    /// <summary>
    /// An empty output slot is not full; a stack at or over the maximum is.
    /// </summary>
    bool OutputFull => outputSlot.GetComponentInChildren<InventoryItem>() is InventoryItem output && output.count >= Constants.maxItemCount;

    void AddRefineItem()
    {
        var outputItemObject = outputSlot.GetComponentInChildren<InventoryItem>();
        if (!outputItemObject)
        {
            var inventoryItem = Instantiate(inventoryItemPrefab, outputSlot.transform).GetComponent<InventoryItem>();
            inventoryItem.count = 1;
            inventoryItem.InitialiteItem(outputItem);
            inventoryItem.RefreshCount();
        }
        else if (outputItemObject.count + 1 <= Constants.maxItemCount)
        {
            outputItemObject.count += 1;
            outputItemObject.RefreshCount();
        }


    }

    IEnumerator SpawnResourcesCoroutine()
    {
        if (!needCoal)
        {
            var neededBaseResourceCount = Constants.baseResourceRefineRatio[refinableItem.name];
            while (refiningItem != null && refiningItem.count >= neededBaseResourceCount && !OutputFull)
            {
                finished = false;
                float elapsedTime = 0f;
                while (elapsedTime < waitTime)
                {
                    elapsedTime += Time.deltaTime;
                    // Progress runs up from 0 and remaining time runs down; the final frame can
                    // pass 1 and drop below 0, since elapsed time is added before the check.
                    float progress = elapsedTime / waitTime;
                    progressbarTimerManager.UpdateProgressBar(progress, waitTime - elapsedTime);
                    BuildingProgressBar.UpdateProgressBar(progress, waitTime - elapsedTime);
                    yield return null; // Wait until the next frame
                }

                RemoveBaseResource();
                // Output is added after input is taken, and both happen only after the full wait.
                AddRefineItem();

            }
            finished = true;
            if (refiningItem)
            {
                refiningItem.canBeDragged = true;

            }
            hUDManager.makeRefineHUDnotification(buildingPosition);
        }
        else
        {
            // Fuel mode also needs processes left, and the ratio is looked up again on every
            // check.
            while (refiningItem != null && refiningItem.count >= Constants.baseResourceRefineRatio[refinableItem.name] && numberOfProcesses > 0 && !OutputFull)
            {
                finished = false;
                float elapsedTime = 0f;
                while (elapsedTime < waitTime)
                {
                    elapsedTime += Time.deltaTime;
                    float progress = elapsedTime / waitTime;
                    progressbarTimerManager.UpdateProgressBar(progress, waitTime - elapsedTime);
                    BuildingProgressBar.UpdateProgressBar(progress, waitTime - elapsedTime);

                    yield return null; // Wait until the next frame
                }

                RemoveBaseResource();
                AddRefineItem();
                HandleRequiredResource();
            }

            finished = true;
            if (RequiredResource)
            {
                RequiredResource.canBeDragged = true;

            }
            if (refiningItem)
            {
                refiningItem.canBeDragged = true;

            }
            hUDManager.makeRefineHUDnotification(buildingPosition);
        }


    }

    void HandleRequiredResource()
    {
        // One process is spent per cycle. When it drops from 1 to 0, a stack of 3 resources
        // becomes 2 and the count refills from the table; a last single unit is destroyed instead,
        // leaving 0 so the loop stops.
        numberOfProcesses--;
        if (processCountText)
        {
            processCountText.text = numberOfProcesses.ToString();
        }
        if (numberOfProcesses <= 0)
        {
            if (RequiredResource)
            {
                if (RequiredResource.count > 1)
                {
                    RequiredResource.count -= 1;
                    RequiredResource.RefreshCount();
                    numberOfProcesses = Constants.refineResourceRequiredResourceProcessCount[RequiredResource.item.name];
                    if (processCountText)
                    {
                        processCountText.text = numberOfProcesses.ToString();
                    }
                }
                else if (RequiredResource.count <= 1)
                {
                    Destroy(RequiredResource.gameObject);
                    RequiredResource = null;
                }

            }
        }
    }






}
