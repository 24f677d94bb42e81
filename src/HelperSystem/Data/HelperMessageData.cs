/*
 * Describes one helper message as configured in XML: which message it is, where and how fast its
 * text appears, its localisation key and hint, and optional highlight and gesture settings.
 * HelperController.LoadConfig reads a list of these, and GetConfiguration looks them up by
 * MessageID.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using static GALMEZA.Patterns.Base;
using GameUI.Gestures;
using GameUI.Helper;

namespace HelperSystem.Data
{
    [Serializable]
    public class HelperMessageData : IHelperUnit
    {
        public HelperMessageType MessageID;
        public HelperUIPositionType PositionID;
        public float TypingSpeed;
        public string LocalizationKey;	
        public string Hint;
        
        public bool IsHighlightActive;
        public Vector2 HighlightOffset;
        public Vector2 HighlightScale;	
        
        public bool IsGestureActive;
        public GestureManager.GestureType Gesture;	
        public Vector2 GestureOffset;

        /// <summary>
        /// Parameterless, for serializers that create the object before setting its public fields.
        /// </summary>
        public HelperMessageData()
        {

        }
       
        public HelperMessageType GetHelperMessageID()
        {
            return MessageID;
        }
    }    
}
