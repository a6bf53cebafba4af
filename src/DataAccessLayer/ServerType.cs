/*
 * Chooses which repository a Server is built for.
 */
namespace LiveUpdate.DataAccessLayer
{
	public enum ServerType
	{
		Local,
		Remote
	}
}
