/*
 * Holds the onigiri Type enum, whose first value is None.
 */
using System;

[Serializable]
public class OnigiriData
{
	public enum Type
	{
		None,
		Gomashio,
		Ume,
		Syake,
		Konbu,
		Mentai,
		NegiMiso,
		YakiOnigiri,
		EbiTen
	}
}
