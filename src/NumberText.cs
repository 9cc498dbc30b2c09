/*
 * Displays an integer with sprite digits. Awake clones the root template maxDigits times in a row
 * and then destroys the template, and SetValue writes digit frames into the clones. Right
 * alignment lays the clones out leftward and fills them least significant digit first. Prize mode
 * leaves a wider gap after the second slot and pads values below 100 with a leading zero, so 47
 * becomes 0, 4, 7.
 */
using UnityEngine;
using System.Collections.Generic;

public class NumberText : MonoBehaviour {
	public enum Alignment
	{
		right,
		left
	}
	
	public Alignment alignment;
	public GameObject root;
	public MeshRenderer dot;
	public int maxDigits;
	public bool isPrize = false;
	List<GameObject> numbers;
	
	void Awake() {
		numbers = new List<GameObject>(maxDigits);
		root.renderer.enabled = false;
		
		Vector3 pos = root.transform.position;
		
		for(int i=0; i<maxDigits; ++i)
		{
			GameObject digit = Instantiate(root, pos, Quaternion.identity) as GameObject;
			digit.GetComponent<tk2dSpriteAnimator>().SetFrame(0);
			digit.transform.parent = transform;
			// Add space for COIN/BOLT icons + the dot place
			pos.x += (isPrize && i==1 ? 1.45f : 1) * (alignment == Alignment.right ? -0.725f : 0.725f);
			numbers.Add(digit);
		}
		
		Destroy(root.gameObject);
	}
	
	int _value;
	
	public void SetValue(int value)
	{
		if(isPrize && dot != null) dot.enabled = true;
		_value = value;
		List<byte> digits = new List<byte>();
		byte digit;
		
		if (value <= 0)
		{
			// Zero and negative values both show a single 0.
			digits.Insert(0, 0);
		}
		else
		{
			while(value > 0)
			{
				digit = (byte)(value % 10);
				digits.Insert(0, digit);
				value /= 10;
			}
			// Prize values less than 100 show a zero in first bit
			if(isPrize && _value < 100) digits.Insert(0, 0);

			if (alignment == Alignment.right)
			{
				digits.Reverse();
			}
		}
		// Hide all digits and dots initially
		foreach(GameObject o in numbers)
		{
			o.renderer.enabled = false;
		}
		// Only the first maxDigits entries are shown. For example, 12345 with maxDigits 3 reads
		// 345 right-aligned, because the slots take 5, 4, 3 from the right, but 123 left-aligned.
		for(int i = 0; i < (digits.Count > maxDigits ? maxDigits : digits.Count); ++i)
		{
			// Show and set correct digit frames
			numbers[i].GetComponent<tk2dSpriteAnimator>().SetFrame(digits[i]);
			numbers[i].renderer.enabled = true;
		}
	}
	
	public int GetValue()
	{
		return _value;
	}
}
