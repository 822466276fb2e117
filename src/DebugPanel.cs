/*
 * Records timings of web requests and shows them in a debug overlay. Each request passes through
 * RequestCreated, RequestSent, RequestResponded, ParsingStarted and ParsingEnded, each stamping
 * milliseconds from one static stopwatch onto its DebugPanelDataset; the sent and responded stages
 * arrive through MessageQueue events. ParsingEnded copies the dataset into DoneRequests, updates
 * the average label and refreshes the paged list, whose DebugPanelEntry rows read back through the
 * Instance singleton. Clicking a row fills the detail table with the request, the response and the
 * timing split.
 */
using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

using GalsaNia.Quatatia.Helper;
using System.Diagnostics;
using UnityEngine.EventSystems;

public class DebugPanel : MonoBehaviour
{
    public GameObject Background;

    public GameObject DetailPrefab;

    public LayoutGroup DetailTable;

    public Text FpsCounterLabel;

    public Text RequestQueueLabel;

    public Text AverageRequestTimeLabel;

    private float averageRequestTime;

    public LayoutGroup RequestGrid;

    public PagedListConfig EntryListConfig;
    private PagedListProvider<int, DebugPanelEntry> _entryListProvider;

    /// <summary>
    /// Maximum characters per detail row; SetDetails spreads longer text over several rows.
    /// </summary>
    private const int DetailSplitLenght = 5000;

    private float deltaTime;

    private List<Transform> detailTransforms;

    private Vector2 initOffset;

    private Vector3 initPosition;

    /// <summary>
    /// Keyed by request id. Entries stay here after completion until ClearEntries removes them, so
    /// a done request sits in both dictionaries.
    /// </summary>
    private Dictionary<int, DebugPanelDataset> PendingRequests;

    /// <summary>
    /// Set when a request is created, not when it finishes.
    /// </summary>
    private int lastDoneRequestId;

    /// <summary>
    /// Started once in the static constructor, so every timestamp counts milliseconds from the same
    /// origin.
    /// </summary>
    private static readonly Stopwatch Stopwatch;

    static DebugPanel()
    {
        Stopwatch = new Stopwatch();
        Stopwatch.Start();
    }
    public DebugPanel()
    {
        PendingRequests = new Dictionary<int, DebugPanelDataset>();
        DoneRequests = new Dictionary<int, DebugPanelDataset>();
        detailTransforms = new List<Transform>();
    }

    /// <summary>
    /// Built on first use from EntryListConfig, with row update and reset wired to Setup and Clear
    /// on DebugPanelEntry.
    /// </summary>
    private PagedListProvider<int, DebugPanelEntry> EntryListProvider
    {
        get
        {
           if(_entryListProvider == null)
            {
                _entryListProvider = new PagedListProvider<int, DebugPanelEntry>(EntryListConfig);
                _entryListProvider.UpdateDelegate = UpdateDebugEntry;
                _entryListProvider.ResetDelegate = ResetDebugEntry;
            }
            return _entryListProvider;
        }
    }

    public string LastResponse { get; set; }

    public static DebugPanel Instance { get; private set; }

    public Dictionary<int, DebugPanelDataset> DoneRequests { get; private set; }

    /// <summary>
    /// Dictionary.Add throws on a repeated id, and the later stages index PendingRequests directly,
    /// so each id must be created exactly once and before its other stages.
    /// </summary>
    public void RequestCreated(int id, string request)
    {
        PendingRequests.Add(id, new DebugPanelDataset(id, request, DebugPanel.Stopwatch.ElapsedMilliseconds));
        lastDoneRequestId = id;
    }

    public void RequestSent(int id)
    {
        PendingRequests[id].Senttime = DebugPanel.Stopwatch.ElapsedMilliseconds;
    }

    public void RequestResponded(int id, string response)
    {
        DebugPanelDataset item = PendingRequests[id];
        item.ResposeTime = DebugPanel.Stopwatch.ElapsedMilliseconds;
        item.Response = response;
    }

    public void ParsingStarted(int id)
    {
        PendingRequests[id].ParseStartTime = DebugPanel.Stopwatch.ElapsedMilliseconds;
    }

    public void ParsingEnded(int id)
    {
        var entry = PendingRequests[id];
        entry.ParseEndTime = DebugPanel.Stopwatch.ElapsedMilliseconds;
        // Assigned through the indexer, so finishing the same id twice overwrites instead of
        // throwing.
        DoneRequests[id] = entry;
        CalculateAverageRequestTime();
        SetEntry(id);
    }

    public void OnClear()
    {
        ClearEntries();
        ClearDetails();
        CalculateAverageRequestTime();
    }

    /// <summary>
    /// Averages TotalRequestTime over all done requests and colours the label: above 1000 ms red,
    /// above 250 ms yellow, otherwise green. Totals of 200 and 500 give "350.000 ms" in yellow.
    /// </summary>
    private void CalculateAverageRequestTime()
    {
        averageRequestTime = 0.0f;
        var ids = new List<int>(DoneRequests.Keys);
        for (int i = 0; i < ids.Count; i++)
        {
            averageRequestTime += DoneRequests[ids[i]].TotalRequestTime;
        }
        averageRequestTime = averageRequestTime / ids.Count;
        string color;
        if (averageRequestTime > 1000.0f)
            color = $"<color=red>Average Request Time: {averageRequestTime.ToString("f3")} ms</color>";
        else if (averageRequestTime > 250.0f)
            color = $"<color=yellow>Average Request Time: {averageRequestTime.ToString("f3")} ms</color>";
        else
            color = $"<color=green>Average Request Time: {averageRequestTime.ToString("f3")} ms</color>";
        AverageRequestTimeLabel.text = color;
    }

    /// <summary>
    /// The response is parsed as JSON and the parsed form appended; if parsing throws, the error
    /// message and the raw response are shown instead.
    /// </summary>
    public void SetDetails(int id)
    {
        ClearDetails();

        var content = string.Empty;
        content += $"RequestId: {id}";
        content += "\n";
        var item = DoneRequests[id];
        var executionTime = $"{item.WaitTimeSpan} / {item.SendTimeSpan} / {item.ParseTimeSpan} ms";
        // Colour follows the total time with the same thresholds as the average label. Created at
        // 100, sent at 150, responded at 400, parsed 410 to 430 shows "50 / 250 / 20 ms" in
        // yellow, total 330.
        if (item.TotalRequestTime > 1000)
            executionTime = "<color=red>" + executionTime;
        else if (item.TotalRequestTime > 250)
            executionTime = "<color=yellow>" + executionTime;
        else
            executionTime = "<color=green>" + executionTime;
        content += "ExecutionTime: " + executionTime + "</color>";
        content += "\n\n\n-----------------------------------------\n\n";
        content += "Request: \n\n";
        content += item.Request;
        content += "\n\n\n-----------------------------------------\n\n";
        content += "Response: \n\n";
        try
        {
            content += JsonConvert.DeserializeObject(item.Response);
        }
        catch (System.Exception ex)
        {
            content += ex.Message;
            content += "\n\n";
            content += item.Response;
        }
        content += "\n\n";
        var entryList = new List<string>();
        int i = 0;
        // Cuts the text into 5000-character pieces, at most four: 12000 characters give 5000, 5000
        // and 2000 with i at 3. After the fourth piece an "[...]" row is added and i becomes 5, so
        // the loop below also creates that marker row.
        while (content.Length > i * DebugPanel.DetailSplitLenght)
        {
            entryList.Add(content.Substring(i * DebugPanel.DetailSplitLenght,
                i * DebugPanel.DetailSplitLenght + DebugPanel.DetailSplitLenght < content.Length
                    ? DebugPanel.DetailSplitLenght
                    : content.Length - (i * DebugPanel.DetailSplitLenght)));
            i++;
            if (i > 3)
            {
                entryList.Add("[...]");
                i++;
                break;
            }
        }
        // Transforms are kept so that ClearDetails can destroy these rows before the next request
        // is shown.
        for (int k = 0; k < i; k++)
        {
            var gameObject = UnityEngine.Object.Instantiate(DetailPrefab);
            gameObject.GetComponentInChildren<Text>().text = "<color=black>" + entryList[k] + "</color>";
            gameObject.transform.SetParent(DetailTable.transform, false);
            detailTransforms.Add(gameObject.transform);
        }
    }

    public DebugPanelDataset GetLastRequest()
    {
        // The most recently created request while it is still pending, otherwise a blank dataset
        // with id 0 and zero start time.
        return PendingRequests.ContainsKey(lastDoneRequestId) ? PendingRequests[lastDoneRequestId] : (new DebugPanelDataset(0, string.Empty, 0));
    }

    /// <summary>
    /// When the panel becomes visible, the list is rebuilt from the done ids and opens on its last
    /// page.
    /// </summary>
    public void ToggleActive()
    {
        Background.SetActive(!Background.activeInHierarchy);
        if (Background.activeInHierarchy)
        {
            EntryListProvider.UpdateData(DoneRequests.Keys);
            EntryListProvider.JumpToPage(EntryListProvider.PageCount - 1);
        }
    }

    private void Awake()
    {
        // The most recently awakened panel becomes the singleton that DebugPanelEntry relies on.
        // The events are subscribed here and unsubscribed in OnDestroy.
        Instance = this;
        MessageQueue.RequestSent += RequestSent;
        MessageQueue.RequestResponded += RequestResponded;
    }

    private void OnDestroy()
    {
        MessageQueue.RequestSent -= RequestSent;
        MessageQueue.RequestResponded -= RequestResponded;
    }

    private void ClearDetails()
    {
        for (int i = 0; i < detailTransforms.Count; i++)
        {
            Destroy(detailTransforms[i].gameObject);
        }
        detailTransforms.Clear();
    }

    /// <summary>
    /// Only done ids leave PendingRequests; requests still in flight stay there and can complete
    /// later.
    /// </summary>
    private void ClearEntries()
    {
        foreach(var id in DoneRequests.Keys)
        {
            PendingRequests.Remove(id);
        }
        DoneRequests.Clear();
        EntryListProvider.UpdateData(DoneRequests.Keys);
    }

    private void SetEntry(int id)
    {
        EntryListProvider.UpdateData(DoneRequests.Keys, true);
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    private void UpdateDebugEntry(DebugPanelEntry vm, int data)
    {
        vm.Setup(data);
    }

    private void ResetDebugEntry(DebugPanelEntry vm)
    {
        vm.Clear();
    }
}


/// <summary>
/// Timestamps of one request from the DebugPanel stopwatch; the spans are plain differences, and a
/// stage not yet stamped reads 0.
/// </summary>
public class DebugPanelDataset
{
    private readonly long initTime;

    private string response;

    public DebugPanelDataset(int id, string request, long initTime)
    {
        Id = id;
        Request = request;
        this.initTime = initTime;
    }

    public int Id { get; private set; }

    public string Request { get; private set; }

    public string Response { get; set; }

    public long ResposeTime { get; set; }

    public long Senttime { get; set; }

    public long ParseStartTime { get; set; }

    public long ParseEndTime { get; set; }

    /// <summary>
    /// Covers the request's whole life, from creation to parse end.
    /// </summary>
    public long TotalRequestTime
    {
        get
        {
            return ParseEndTime - initTime;
        }
    }

    /// <summary>
    /// From sending to parse end, leaving out the wait before sending; DebugPanelEntry colours its
    /// row by this.
    /// </summary>
    public long ProcessTime
    {
        get
        {
            return ParseEndTime - Senttime;
        }
    }

    public long WaitTimeSpan
    {
        get
        {
            return Senttime - initTime;
        }
    }

    public long SendTimeSpan
    {
        get
        {
            return ResposeTime - Senttime;
        }
    }

    public long ParseTimeSpan
    {
        get
        {
            return ParseEndTime - ParseStartTime;
        }
    }
}
