/*
 * An empty marker: asteroids are recognised by carrying it, as Simulator's count does.
 */
using UnityEngine;
public class Asteroid : MonoBehaviour
{
}
