// Stand-in for RAIN's sensor (RAIN.Perception.Sensors): a flag, a range and an angle; it senses the active aspects of
// the active entities in the scene whose form is within range and angle of the AI's body.
using System.Collections.Generic;
using UnityEngine;
using RAIN.Core;
using RAIN.Entities;
using RAIN.Entities.Aspects;

namespace RAIN.Perception.Sensors
{
    public class RAINSensor
    {
        public RAINSensor(string sensorName)
        {
            SensorName = sensorName;
            IsActive = true;
            Range = 20f;
            HorizontalAngle = 180f;
        }

        public string SensorName { get; set; }

        public bool IsActive { get; set; }

        /// <summary>Metres from the body.</summary>
        public float Range { get; set; }

        /// <summary>Full width of the view cone in degrees around the body's forward axis (360: all around).</summary>
        public float HorizontalAngle { get; set; }

        public AI AI { get; internal set; }

        /// <summary>
        /// The active aspects named aspectName (any name when null) that this sensor sees now; none when it is off.
        /// </summary>
        public List<RAINAspect> Sense(string aspectName)
        {
            List<RAINAspect> matches = new List<RAINAspect>();
            GameObject body = AI != null ? AI.Body : null;
            if (!IsActive || body == null)
            {
                return matches;
            }
            Transform eye = body.transform;
            Vector3 origin = eye.position;
            Vector3 forward = eye.forward;
            foreach (EntityRig rig in Object.FindObjectsOfType<EntityRig>())
            {
                Entity entity = rig.Entity;
                GameObject form = entity.Form;
                if (!entity.IsActive || form == null || form == body)
                {
                    continue;
                }
                Vector3 target = form.transform.position;
                float dx = target.x - origin.x, dy = target.y - origin.y, dz = target.z - origin.z;
                float distance = (float)System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
                if (distance > Range)
                {
                    continue;
                }
                if (distance > 0f && HorizontalAngle < 360f)
                {
                    float fl = (float)System.Math.Sqrt(forward.x * forward.x + forward.y * forward.y + forward.z * forward.z);
                    float cos = (dx * forward.x + dy * forward.y + dz * forward.z) / (distance * (fl > 0f ? fl : 1f));
                    float angle = (float)(System.Math.Acos(System.Math.Max(-1.0, System.Math.Min(1.0, cos))) * 180.0 / System.Math.PI);
                    if (angle > HorizontalAngle * 0.5f)
                    {
                        continue;
                    }
                }
                foreach (RAINAspect aspect in entity.Aspects)
                {
                    if (aspect.IsActive && (aspectName == null || aspect.AspectName == aspectName))
                    {
                        matches.Add(aspect);
                    }
                }
            }
            return matches;
        }
    }
}
