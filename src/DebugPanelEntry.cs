/*
 * One row of the debug list, filled from a done request through the DebugPanel singleton; a click
 * opens that request's details.
 */
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using UnityEngine.UI;

public class DebugPanelEntry : MonoBehaviour
{
    public Text RequestLabel;

    public Text TimeLabel;

    private int id;

    public void OnClick()
    {
        DebugPanel.Instance.SetDetails(id);
    }
    
    /// <summary>
    /// The id must already be in DoneRequests. The colour follows ProcessTime, not the total time
    /// the detail view uses.
    /// </summary>
    public void Setup(int requestId)
    {
        id = requestId;
        var entry = DebugPanel.Instance.DoneRequests[requestId];
        
        var executionTime = $"{entry.WaitTimeSpan}/{entry.SendTimeSpan}/{entry.ParseTimeSpan} ms";
        var ms_color = entry.ProcessTime > 1000 ? "<color=red>" : entry.ProcessTime > 250 ? "<color=yellow>" : "<color=green>";
        
        TimeLabel.text = $"{ms_color}{executionTime}{"</color>"}";
        RequestLabel.text = $"{entry.Id}: {entry.Request}";
    }

    public void Clear()
    {
        TimeLabel.text = string.Empty;
        RequestLabel.text = string.Empty;
        id = 0;
    }
}
