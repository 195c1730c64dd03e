/*
 * Records request and response pairs by id and lists one entry per answered request. On demand it
 * renders a single request's full text into detail labels. It also keeps a live FPS readout, a
 * count of outstanding requests and their average time. AddRequest must come before AddResponse
 * for the same id, because the response looks the dataset up in PendingRequests. Start creates the
 * dictionaries and lists and captures the detail scroll panel's starting position, which
 * SetDetails restores each time.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using UnityEngine;

public class DebugPanel : MonoBehaviour
{
    /// <summary>
    /// Maximum characters per detail label; SetDetails cuts longer texts into windows of this size
    /// and makes one label per window.
    /// </summary>
    private const int DetailSplitLenght = 5000;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Background;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject DetailPrefab;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UITable DetailTable;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject EntryPrefab;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel FpsCounterLabel;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel RequestQueueLabel;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel AverageRequestTimeLabel;

    /// <summary>
    /// Mean RequestTime over every answered request, recalculated from scratch on each response.
    /// </summary>
    private float averageRequestTime;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIGrid RequestGrid;

    /// <summary>
    /// Smoothed frame time: each Update moves it a tenth of the way toward the latest
    /// Time.deltaTime.
    /// </summary>
    private float deltaTime;

    private List<Transform> detailTransforms;

    private List<Transform> entries;

    /// <summary>
    /// Clip offset and local position of the detail table's parent panel, captured in Start so
    /// SetDetails can scroll back to the start.
    /// </summary>
    private Vector2 initOffset;

    private Vector3 initPosition;

    /// <summary>
    /// Keyed by request id; a repeated id overwrites the earlier dataset.
    /// </summary>
    private Dictionary<int, DebugPanelDataset> PendingRequests;

    /// <summary>
    /// Holds the id most recently passed to AddRequest, answered or not; GetLastRequest reads it.
    /// </summary>
    private int lastDoneRequestId;

    public string LastResponse { get; set; }

    /// <summary>
    /// Set in Awake to the most recently awakened DebugPanel.
    /// </summary>
    public static DebugPanel Instance { get; private set; }

    public Dictionary<int, DebugPanelDataset> DoneRequests { get; private set; }

    public void AddRequest(int id, string request)
    {
        var data = new DebugPanelDataset(id, request);
        this.PendingRequests[id] = data;
        this.lastDoneRequestId = id;
    }

    public void AddResponse(int id, string response, float? time = null)
    {
        // Throws KeyNotFoundException if AddRequest was never called for this id; the same dataset
        // object then sits in both dictionaries.
        var data = this.PendingRequests[id];
        data.SetResponse(response, time);
        this.DoneRequests[id] = data;
        this.CalculateAverageRequestTime();
        this.SetEntry(id);
    }

    public void OnClear()
    {
        this.ClearEntries();
        this.ClearDetails();
    }

    private void CalculateAverageRequestTime()
    {
        this.averageRequestTime = 0;
        var keys = new List<int>(this.DoneRequests.Keys);

        for (int i = 0; i < keys.Count; i++)
        {
            this.averageRequestTime += this.DoneRequests[keys[i]].RequestTime;
        }

        // The divisor is at least 1, because this runs only from AddResponse after the new entry
        // is stored. Example: times 0.2 and 0.5 average to 0.35, which lands in the yellow band
        // below.
        this.averageRequestTime = this.averageRequestTime / keys.Count;

        string avgRequestStr;
        // NGUI colour tags: above 1 second is red, above 0.25 is yellow, otherwise green; [-]
        // closes the colour.
        if (this.averageRequestTime > 1)
        {
            avgRequestStr = "[FF0000]Average Request Time: " + this.averageRequestTime.ToString("f3") + "sec.[-]";
        }
        else if (this.averageRequestTime > 0.25f)
        {
            avgRequestStr = "[FFFF00]Average Request Time: " + this.averageRequestTime.ToString("f3") + "sec.[-]";
        }
        else
        {
            avgRequestStr = "[00FF00]Average Request Time: " + this.averageRequestTime.ToString("f3") + "sec.[-]";
        }

        this.AverageRequestTimeLabel.text = avgRequestStr;
    }

    public void SetDetails(int id)
    {
        this.ClearDetails();

        string text = string.Empty;
        text += "RequestId: " + id;
        text += "\n";

        string requestTimeStr;
        if (this.DoneRequests[id].RequestTime > 1)
        {
            requestTimeStr = "[FF0000]" + this.DoneRequests[id].RequestTime.ToString("f3") + "sec.[-]";
        }
        else if (this.DoneRequests[id].RequestTime > 0.25f)
        {
            requestTimeStr = "[FFFF00]" + this.DoneRequests[id].RequestTime.ToString("f3") + "sec.[-]";
        }
        else
        {
            requestTimeStr = "[00FF00]" + this.DoneRequests[id].RequestTime.ToString("f3") + "sec.[-]";
        }

        text += "ExecutionTime: " + requestTimeStr;
        text += "\n\n\n-----------------------------------------\n\n";
        text += "Request: \n\n";
        text += this.DoneRequests[id].Request;
        text += "\n\n\n-----------------------------------------\n\n";
        text += "Response: \n\n";
        // The response is parsed and the resulting Json.NET object is appended through its
        // ToString, so the panel shows Json.NET's rendering rather than the raw string; text that
        // is not valid JSON makes this throw after the old details were already cleared.
        text += JsonConvert.DeserializeObject(this.DoneRequests[id].Response);
        text += "\n\n";

        var splitTexts = new List<string>();
        int i;
        // Steps through the text in DetailSplitLenght-sized windows, and i ends as the number of
        // windows. Example: 12000 characters give windows starting at 0, 5000 and 10000, so i is
        // 3.
        for (i = 0; text.Length >= i * DetailSplitLenght; i++)
        {
            splitTexts.Add(text.Substring(
                i * DetailSplitLenght,
                i * DetailSplitLenght + DetailSplitLenght < text.Length
                ? DetailSplitLenght
                : text.Length - (i * DetailSplitLenght) - 1));
        }

        for (int n = 0; n < i; n++)
        {
            var go = Instantiate(this.DetailPrefab) as GameObject;
            // Wraps each piece in a black NGUI colour tag.
            go.GetComponentInChildren<UILabel>().text = "[000000]" + splitTexts[n] + "[-]";
            go.transform.parent = this.DetailTable.transform;
            go.transform.localScale = new Vector3(1, 1, 1);
            go.transform.localPosition = new Vector3();
            this.detailTransforms.Add(go.transform);
            // Repositions after every added label so the table lays the pieces out in order.
            this.DetailTable.GetComponent<UITable>().Reposition();
        }

        // Puts the scroll panel back to its Start position and clip offset so a newly shown
        // request begins at its top.
        this.DetailTable.transform.parent.localPosition = this.initPosition;
        this.DetailTable.transform.parent.GetComponent<UIPanel>().clipOffset = this.initOffset;
    }

    public DebugPanelDataset GetLastRequest()
    {
        // Returns the dataset for the last added id, or a placeholder with id 0 and an empty
        // request when that id is not in PendingRequests, such as before any request.
        return this.PendingRequests.ContainsKey(this.lastDoneRequestId) ?
            this.PendingRequests[this.lastDoneRequestId] :
            new DebugPanelDataset(
                0,
                string.Empty);
    }

    public void ToggleActive()
    {
        // Uses activeInHierarchy, so a background under an inactive parent counts as hidden and is
        // switched on.
        this.Background.SetActive(!this.Background.activeInHierarchy);
    }

    private void Awake()
    {
        Instance = this;
    }

    private void ClearDetails()
    {
        for (int i = 0; i < this.detailTransforms.Count; i++)
        {
            // Destroys the whole GameObject behind each stored transform before the list is
            // emptied.
            Destroy(this.detailTransforms[i].gameObject);
        }

        this.detailTransforms.Clear();
    }

    private void ClearEntries()
    {
        for (int i = 0; i < this.entries.Count; i++)
        {
            Destroy(this.entries[i].gameObject);
        }

        this.entries.Clear();
    }

    private void SetEntry(int id)
    {
        var go = Instantiate(this.EntryPrefab) as GameObject;
        go.transform.parent = this.RequestGrid.transform;
        go.transform.localScale = new Vector3(1, 1, 1);
        go.transform.localPosition = new Vector3();
        go.GetComponent<DebugPanelEntry>().Setup(id);
        this.entries.Add(go.transform);
        // Reposition places the new entry into the grid layout after it is parented.
        this.RequestGrid.GetComponent<UIGrid>().Reposition();
    }

    private void Start()
    {
        this.PendingRequests = new Dictionary<int, DebugPanelDataset>();
        this.DoneRequests = new Dictionary<int, DebugPanelDataset>();
        this.detailTransforms = new List<Transform>();
        this.entries = new List<Transform>();
        // Captured once here; SetDetails restores these values after each rebuild.
        this.initPosition = this.DetailTable.transform.parent.localPosition;
        this.initOffset = this.DetailTable.transform.parent.GetComponent<UIPanel>().clipOffset;
    }

    private void Update()
    {
        // Exponential smoothing with factor 0.1. Example: starting from 0 with steady 0.02 s
        // frames, the first frame gives 0.002, shown as 500 FPS, and the value then approaches
        // 0.02, shown as 50 FPS.
        this.deltaTime += (Time.deltaTime - this.deltaTime) * 0.1f;
        int fps = Mathf.RoundToInt(1f / this.deltaTime);
        // Colour bands are relative to Application.targetFrameRate: above 75% is green and above
        // 50% is yellow, so with a target of 60, 50 FPS is green and 40 is yellow. When
        // targetFrameRate is -1, both limits are negative and any positive rate is green.
        if (fps > Application.targetFrameRate * 0.75f)
        {
            this.FpsCounterLabel.text = "[00FF00]FPS: " + fps + "[-]";
        }
        else if (fps > Application.targetFrameRate * 0.5f)
        {
            this.FpsCounterLabel.text = "[FFFF00]FPS: " + fps + "[-]";
        }
        else
        {
            this.FpsCounterLabel.text = "[FF0000]FPS: " + fps + "[-]";
        }

        // Answered requests stay in PendingRequests, so this difference is the number still
        // waiting, provided each response id was first added as a request.
        var pending = this.PendingRequests.Count - this.DoneRequests.Count;

        // Zero or one pending is green, two to four is yellow, five or more is red.
        if (pending < 2)
        {
            this.RequestQueueLabel.text = "[00FF00]Pending Requests: " + pending + "[-]";
        }
        else if (pending < 5)
        {
            this.RequestQueueLabel.text = "[FFFF00]Pending Requests: " + pending + "[-]";
        }
        else
        {
            this.RequestQueueLabel.text = "[FF0000]Pending Requests: " + pending + "[-]";
        }
    }
}
