// Stand-in for Prime31's Facebook plugin: the audience of a publish-permission request.
public enum FacebookSessionDefaultAudience
{
	Everyone
}
