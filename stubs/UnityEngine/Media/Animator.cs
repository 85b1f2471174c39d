// Stand-in for Unity's Animator (UnityEngine): remembers its controller and parameters; animates nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;

		[System.NonSerialized]
		private Dictionary<string, bool> parameters;

		private Dictionary<string, bool> Parameters
		{
			get { return parameters ?? (parameters = new Dictionary<string, bool>()); }
		}

		// Triggers are kept as bools, as Unity's parameter list shows them.
		public void SetTrigger(string name) { Parameters[name] = true; }
		public void SetBool(string name, bool value) { Parameters[name] = value; }
	}
}
