/*
 * Serializable record holding a single keyword string.
 */
using UnityEngine;
using System;

[System.Serializable]
public class DirtyWordData 
{	
	public string Keyword;

	

}
