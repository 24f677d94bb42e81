/*
 * Singleton that only exposes three assignable cameras: TPCamera, FPCamera and NPCamera.
 */
using UnityEngine;
using GALMEZA.Game;
using GALMEZA.Patterns;

public class CameraSetup : Singleton<CameraSetup> {

    public Camera TPCamera;
    public Camera FPCamera;
    public Camera NPCamera;

    // Use this for initialization
    void Start () {

    }

}
