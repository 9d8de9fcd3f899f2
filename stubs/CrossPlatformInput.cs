// Stand-in for Standard Assets' UnityStandardAssets.CrossPlatformInput: the on-screen joystick's
// axes, set by the host.
using System.Collections.Generic;

namespace UnityStandardAssets.CrossPlatformInput
{
	public static class CrossPlatformInputManager
	{
		static Dictionary<string, float> sAxes = new Dictionary<string, float>();
		public static void SetAxis(string name, float value) { sAxes[name] = value; }
		public static float GetAxisRaw(string name) { return sAxes.TryGetValue(name, out var v) ? v : 0f; }
	}
}
