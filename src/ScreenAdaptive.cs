/*
 * Component with an empty Awake, so attaching it adds no behavior.
 */
using UnityEngine;

public class ScreenAdaptive : MonoBehaviour
{
	void Awake()
	{
	}
}
