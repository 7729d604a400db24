/*
 * Serializable wrapper that holds an array of stage icons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StageIconList
{
	public StageIcon[] List;
}
