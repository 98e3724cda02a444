// Stand-in for Prime31's Facebook plugin: the verb of a graph request.
public enum HTTPVerb
{
	GET,
	POST,
	DELETE
}
