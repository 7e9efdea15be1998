// Stand-in for LostPolygon.SwiftShadows.SwiftShadow (blob shadow plugin, a MonoBehaviour, headless): draws nothing; only its enabled state is kept.
using UnityEngine;

namespace LostPolygon.SwiftShadows
{
	public class SwiftShadow : MonoBehaviour { }
}
