/*
 * Survives scene loads, and the most recently awoken copy is returned by Instance. The untimed
 * CreateNotification passes DateTime.Now as the delivery time.
 */
using UnityEngine;
using System;
using RENROREX.Signals;

public class Notifications : MonoBehaviour
{
	BubbleSignal _signal;
	static Notifications _instance;
	
	public static Notifications Instance() {
		return _instance;
	}
	
	void Awake() {
		_signal = new BubbleSignal (transform);

		DontDestroyOnLoad(gameObject);
		_instance = this;
	}

	public void CreateNotification(String msg, DateTime deliverAt) {
	}

	public void CreateNotification(String msg) {
		CreateNotification(msg, DateTime.Now);
	}
}
