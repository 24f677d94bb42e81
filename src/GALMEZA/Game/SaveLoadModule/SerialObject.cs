/*
 * Captures a scene object as plain serializable data: its prefab name, optional extra text, and
 * world position and rotation. The nested types copy each component of a Vector3, Quaternion or
 * Color into float fields and rebuild the value on demand.
 */
using System;
using UnityEngine;

namespace GALMEZA.Game.SaveLoadModule {
    [Serializable]
    public class SerialObject {
        [SerializeField] private string _path;

        [SerializeField] private string extendedInfo;

        [SerializeField] private SerialVector position;

        [SerializeField] private SerialQuaternion rotation;

        public string objectType;

        /// <summary>
        /// Position and rotation are read once, in world space, when the object is built. The name
        /// is stored as given, and SaveController passes it already cut before any '('.
        /// </summary>
        public SerialObject(GameObject obj, string prefabName, string extendedString = null) {
            extendedInfo = extendedString;
            position = new SerialVector(obj.transform.position);
            rotation = new SerialQuaternion(obj.transform.rotation);

            _path = prefabName;
        }

        public string getExtendedInfo() {
            return extendedInfo;
        }

        /// <summary>
        /// Returns the stored prefab name, which loading uses to look up the resource.
        /// </summary>
        public string ObjectName {
            get { return _path; }
        }

        public Vector3 Position {
            get {
                return position.GetPosition();
            }
        }

        public Quaternion Rotation {
            get {
                return rotation.GetRotation();
            }
        }

        [Serializable]
        public class SerialColor {
            /// <summary>
            /// The channels are kept as the same 0 to 1 floats the Color held.
            /// </summary>
            [SerializeField] private readonly float R;
            [SerializeField] private readonly float G;
            [SerializeField] private readonly float B;
            [SerializeField] private readonly float A;


            public SerialColor(Color color) {
                R = color.r;
                G = color.g;
                B = color.b;
                A = color.a;
            }

            public Color GetColor() {
                return new Color(R, G, B, A);
            }
        }

        [Serializable]
        public class SerialVector {
            [SerializeField] private float X;
            [SerializeField] private float Y;
            [SerializeField] private float Z;

            public SerialVector(Vector3 pos) {
                X = pos.x;
                Y = pos.y;
                Z = pos.z;
            }

            public Vector3 GetPosition() {
                return new Vector3(X, Y, Z);
            }
        }

        [Serializable]
        public class SerialQuaternion {
            [SerializeField] private float W;
            [SerializeField] private float X;
            [SerializeField] private float Y;
            [SerializeField] private float Z;

            /// <summary>
            /// Components are stored by name, and GetRotation passes them back in x, y, z, w order,
            /// the order the Quaternion constructor expects.
            /// </summary>
            public SerialQuaternion(Quaternion qua) {
                W = qua.w;
                X = qua.x;
                Y = qua.y;
                Z = qua.z;
            }

            public Quaternion GetRotation() {
                return new Quaternion(X, Y, Z, W);
            }
        }
    }
}
