// TEMPORARY stand-in for UnityEngine.Sprite so the UI branch builds alone; the lead deletes it at merge (another helper writes Sprite).
namespace UnityEngine
{
	public class Sprite : Object { }
}
