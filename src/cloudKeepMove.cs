using System;
using UnityEngine;

public class cloudKeepMove : MonoBehaviour
{
	[NonSerialized]
	public float speed;
	public float defaultSpeed = 0.8f;
	private float destroyPosition = -11;
	private bool battle = false;
	public float rotate;

	// Use this for initialization
	void Start(){
		this.speed = defaultSpeed;
	}

	// Update is called once per frame
	void Update(){
		rotate += speed * Time.deltaTime;
		this.transform.localRotation = Quaternion.Euler (0, 0, this.rotate);
	}
}
