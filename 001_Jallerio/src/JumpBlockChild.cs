/*
 * Trigger helper that sets the inherited isTrigerFoot switch when it starts.
 */
using UnityEngine;

public class JumpBlockChild : SpecialBlockTriger {

	void Start(){
		isTrigerFoot = true;
	}
}
