/*
 * Captures an AI unit's health and transform into a flat record that can be stored in a SQLite
 * table, and writes that record back onto a unit later. Position and rotation are kept as strings
 * formatted to three decimals, then parsed lazily into cached fields when read. The base type
 * carries the handler id and scene, which are shared with the save module's instance record.
 */
using SQLite4Unity3d;
using UnityEngine;

namespace GALMEZA.Game.AI
{

    public class SmartAISaveData : InstanceSaveData
    {
        public float CurrentHealth { get; set; }
        public string Position { get; set; }
        public Vector3 _positionCached;

        public Vector3 globalPosition
        {
            get
            {
                // Zero doubles as the "not parsed yet" marker, so a saved position of exactly zero
                // is parsed again on every read.
                if (_positionCached == Vector3.zero)
                    _positionCached = Patterns.Base.ToVector(Position, Vector3.zero);
                return _positionCached;
            }
        }

        public string Rotation { get; set; }
        public Vector3 _rotationCached;

        public Vector3 eulerRotation
        {
            get
            {
                if (_rotationCached == Vector3.zero)
                    _rotationCached = Patterns.Base.ToVector(Rotation, Vector3.zero);
                return _rotationCached;
            }
        }

        public float Scale { get; set; }

        public SmartAISaveData()
        {
        }

        public SmartAISaveData(SmartAI ai) : base(ai.InstanceSave)
        {
            CurrentHealth = ai.Health.CurrentValue;
            Position = ai.transform.position.ToString("F3");
            Rotation = ai.transform.rotation.eulerAngles.ToString("F3");
            // Only the x component is stored, so restoring always yields a uniform scale.
            Scale = ai.transform.localScale.x;
            HandlerId = ai.InstanceSave.HandlerId;
        }

        public void SetSnapshot(SmartAI ai)
        {
            // The handler id and scene are copied back before health and transform are applied.
            SetSnapshot(ai.InstanceSave);

            ai.Health.CurrentValue = CurrentHealth;
            ai.transform.position = globalPosition;
            ai.transform.rotation = Quaternion.Euler(eulerRotation);

            // A zero scale, as in a record whose Scale was never set, leaves the unit's current
            // scale untouched.
            if (Scale > 0)
                ai.transform.localScale = Vector3.one * Scale;
        }
    }

    /// <summary>
    /// Класс для загрузки состояния объекта
    /// </summary>
    public class InstanceSaveData
    {
        /// <summary>
        /// As the table key, HandlerId allows one saved row per handler.
        /// </summary>
        [PrimaryKey]
        public int HandlerId { get; set; }
        public string Scene { get; set; }

        public InstanceSaveData()
        {
        }

        public InstanceSaveData(SaveLoadModule.InstanceSave InstanceSave)
        {
            HandlerId = InstanceSave.HandlerId;
            Scene = InstanceSave.Scene;
        }

        public void SetSnapshot(SaveLoadModule.InstanceSave InstanceSave)
        {
            InstanceSave.HandlerId = HandlerId;
            InstanceSave.Scene = Scene;
        }
    }
}
