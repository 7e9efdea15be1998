// Stand-ins for the namespaces the game only `using`s (AmplifyColor, GF, AnimationBehavior, UnityStandardAssets.Characters.FirstPerson): src names none of their types.

namespace AmplifyColor
{
	/// <summary>Only makes the namespace exist.</summary>
	public static class AmplifyColorNamespace { }
}

namespace GF
{
	/// <summary>Only makes the namespace exist.</summary>
	public static class GFNamespace { }
}

namespace AnimationBehavior
{
	/// <summary>Only makes the namespace exist.</summary>
	public static class AnimationBehaviorNamespace { }
}

namespace UnityStandardAssets.Characters.FirstPerson
{
	/// <summary>Only makes the namespace exist.</summary>
	public static class FirstPersonNamespace { }
}
