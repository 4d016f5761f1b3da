/*
 * Declares a definition type, derived from ATDefinition, whose only own data is one public version
 * string.
 */
using UnityEngine;

public class BheemVersion : ATDefinition<BheemVersion>  {

	public string bheemRequiredVersion;

}
