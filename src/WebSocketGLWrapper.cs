/*
 * Declares an empty plain class with no members and no behaviour.
 */
using System.Runtime.CompilerServices;

using UnityEngine;
using UnityEngine.SceneManagement;



public class WebSocketGLWrapper
{
	
}
