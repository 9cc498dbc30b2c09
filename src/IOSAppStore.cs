/*
 * Exposes a single static string, AppId, for other code to read.
 */
using System;
using UnityEngine;

public class IOSAppStore {
	public static String AppId = "853027301";
}
