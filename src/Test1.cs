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
			Debug.Log("angle in degree:"+Mathf.Rad2Deg*joint.joint.JointAngle);

			if(isOn)
				joint.SetMotorSpeed(10);
			else
				joint.SetMotorSpeed(-10);
		}
	}
}
