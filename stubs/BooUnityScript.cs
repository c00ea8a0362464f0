// Stand-in for the Boo and UnityScript runtimes that Unity shipped, which no registry serves:
// only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Boo.Lang
{
	public class Hash : Hashtable { }
}

namespace UnityScript.Lang
{
	public class Array : List<object>
	{
		public int length => Count;
	}

	public static class UnityBuiltins
	{
		public static int parseInt(string s) => int.Parse(s);
	}
}
