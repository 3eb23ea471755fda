/*
 * Pairs a numeric country id with its name, and nothing more.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 国情報
public class CountryInfoModel
{
	public int id;
	public string name;
}
