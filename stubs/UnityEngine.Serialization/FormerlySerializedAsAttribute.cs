// Stand-in for the engine's serialization namespace, which the scripts import but do not call.
using System;

namespace UnityEngine.Serialization
{
	public class FormerlySerializedAsAttribute : Attribute
	{
	}
}
