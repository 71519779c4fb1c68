/*
 * An empty MonoBehaviour; its Start and Update do nothing.
 */
using UnityEngine;

public class csTempBackCarMove : MonoBehaviour
{
    private void Start()
    {
    }
    private void Update()
    {
    }
}
