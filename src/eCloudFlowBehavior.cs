/// <summary>
/// SwitchLeftRight is value 0, the default for unset fields.
/// </summary>
public enum eCloudFlowBehavior
{
    SwitchLeftRight,                          /// <summary> the move directions are changed randomly </summary>
    FlowTheSameWay                            /// <summary> the move directions are unchanged randomly </summary>
}
