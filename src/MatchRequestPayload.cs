/// <summary>
/// A head-to-head challenge request: who sent it, and the match it refers to.
/// </summary>
public class MatchRequestPayload
{
	public string playerFromId;

	public string playerFromNickName;

	public string matchReferenceId;
}
