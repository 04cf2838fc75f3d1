// Stand-in for RAIN's senses (RAIN.Perception): the AI's sensors, each with an enabled flag.
using System.Collections.Generic;
using RAIN.Core;
using RAIN.Perception.Sensors;

namespace RAIN.Perception
{
    public class RAINSenses
    {
        private readonly AI ai;
        private readonly List<RAINSensor> sensors = new List<RAINSensor>();

        internal RAINSenses(AI ai)
        {
            this.ai = ai;
        }

        /// <summary>
        /// Every AI starts with one sensor, "Visual Sensor".
        /// </summary>
        public IList<RAINSensor> Sensors
        {
            get { return sensors.AsReadOnly(); }
        }

        public void AddSensor(RAINSensor sensor)
        {
            sensor.AI = ai;
            sensors.Add(sensor);
        }

        public void EnableSensor(RAINSensor sensor)
        {
            sensor.IsActive = true;
        }

        public void DisableSensor(RAINSensor sensor)
        {
            sensor.IsActive = false;
        }

        internal void CopyFrom(RAINSenses other)
        {
            sensors.Clear();
            foreach (RAINSensor sensor in other.sensors)
            {
                RAINSensor copy = new RAINSensor(sensor.SensorName);
                copy.IsActive = sensor.IsActive;
                copy.Range = sensor.Range;
                copy.HorizontalAngle = sensor.HorizontalAngle;
                AddSensor(copy);
            }
        }
    }
}
