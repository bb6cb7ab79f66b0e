using UnityEngine;

public class Test1 : MonoBehaviour {

	public FSRevoluteJointComponent joint;

	public bool isOn=false;

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {

		if(joint!=null && joint.joint !=null)
		{	
			Debug.Log("angle in rad:"+joint.joint.JointAngle);
			// 57.29578 is 180/pi, so 1 rad logs as about 57.3 degrees.
			Debug.Log("angle in degree:"+57.29578f*joint.joint.JointAngle);

			if(isOn)
				joint.SetMotorSpeed(10);
			else
				joint.SetMotorSpeed(-10);
		}
	}
}
