/*
 * Chooses the form of entity that update overloads return; FullEntity is 0.
 */
namespace Brabefen.Cloud.EntityStorage
{
	public enum ResultPreference
	{
		FullEntity = 0,
		AsSpecifiedEntity = 1,
		MinimalEntity = 2
	}
}
