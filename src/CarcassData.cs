/*
 * Holds carcass data as an asset: one rotation step per build type, plus named dots that each
 * carry world and matrix offsets and a build type. A context-menu command rebuilds the steps so
 * there is one entry per BuildType name, in the order the enum declares them.
 */
using System;
using UnityEngine;

public class CarcassData : ScriptableObject {
    
    /// <summary>
    /// By default there are five entries, all Foundation, until the Init Rotation Steps command
    /// replaces them.
    /// </summary>
    public CarcassRotationStep[] RotationSteps = {
            new CarcassRotationStep(){BuildType = BuildType.Foundation},
            new CarcassRotationStep(){BuildType = BuildType.Foundation},
            new CarcassRotationStep(){BuildType = BuildType.Foundation},
            new CarcassRotationStep(){BuildType = BuildType.Foundation},
            new CarcassRotationStep(){BuildType = BuildType.Foundation}
    };

    public CarcassDot[] Dots;

    [ContextMenu("Init Rotation Steps")]
    void InitRotationSteps() {
        var buildTypes = Enum.GetNames(typeof(BuildType));
        RotationSteps = new CarcassRotationStep[buildTypes.Length];
        for (byte i = 0; i < buildTypes.Length; i++) {
            // Each step keeps the enum name as its label and the value parsed back from that name,
            // so entry i matches the i-th declared BuildType.
            RotationSteps[i] = new CarcassRotationStep() {BuildType = (BuildType) Enum.Parse(typeof(BuildType), buildTypes[i]), Name = buildTypes[i]};
        }
    }
}

[Serializable]
public class CarcassDot {
    public string Name;
    public Vector3 WorldLocalDelta;
    public Quaternion WorldLocalRotation;
    public Vector3 MatrixLocalDelta;
    public BuildType BuildType;
}

[Serializable]
public class CarcassRotationStep {
    [HideInInspector]
    public string Name;
    public BuildType BuildType;

    [SerializeField]
    private Vector3 _rotationStep;

    public Quaternion RotationStep {
        // The inspector stores Euler angles in degrees, and each read converts them to a
        // quaternion.
        get { return Quaternion.Euler(_rotationStep); }
    }
}
