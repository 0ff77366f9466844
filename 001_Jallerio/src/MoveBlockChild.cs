/*
 * Trigger helper that sets the inherited isTrigerFoot switch when it starts.
 */
using UnityEngine;

public class MoveBlockChild : SpecialBlockTriger
{
	void Start()
	{
		isTrigerFoot = true;
	}

}
