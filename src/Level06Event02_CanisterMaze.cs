/*
 * Declares a MonoBehaviour whose OnEnable and Update bodies are empty.
 */
using UnityEngine;

public class Level06Event02_CanisterMaze : MonoBehaviour
{
    void OnEnable()
    {
    }

    void Update()
    {

    }

}
