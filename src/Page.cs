/*
 * Serializable enum of menu pages; None, value zero, comes first.
 */
using System;
[Serializable]
public enum Page
{
	None,
	Main,
	LoadLevels,
	Options,
	Credits
}
