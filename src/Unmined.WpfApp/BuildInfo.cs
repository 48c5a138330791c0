/*
 * Holds a build date as a public, writable static field.
 */
using System;

namespace Unmined.WpfApp
{
	public static class BuildInfo
	{
		public static DateTime BuildDate = new DateTime(2015, 2, 16);
	}
}
