// Stand-in for UnityEngine.Serialization and UnityEngine.SocialPlatforms (engine stand-in, headless): src only `using`s these namespaces.
using System;

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class FormerlySerializedAsAttribute : Attribute
	{
		public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
		public string oldName { get; }
	}
}

namespace UnityEngine.SocialPlatforms
{
	// Nothing of this namespace is used by src (PlayerScript.DamageAndSpawnPoints.cs only `using`s it): this one small type keeps it declared.
	public enum TimeScope { Today, Week, AllTime }
}
