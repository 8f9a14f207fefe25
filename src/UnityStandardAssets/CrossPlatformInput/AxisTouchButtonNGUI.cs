/*
 * Drives a named virtual axis of CrossPlatformInputManager from a touch button. OnEnable reuses
 * the axis if one with axisName is already registered, otherwise it creates and registers one.
 * Presses arrive either through the EventSystem pointer handlers or through an OnPress(bool)
 * message, and both routes call Move on press and Stop on release. Each call moves the axis value
 * one step toward axisValue or toward zero.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityStandardAssets.CrossPlatformInput
{
    public class AxisTouchButtonNGUI : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public string axisName = "Horizontal";					
        public float axisValue = 1;								
        public float responseSpeed = 3;							
        public float returnToCentreSpeed = 3;						
        AxisTouchButtonNGUI m_PairedWith;		
        CrossPlatformInputManager.VirtualAxis m_Axis;			

        void OnEnable()
        {
            if (!CrossPlatformInputManager.AxisExists(axisName))
            {
                m_Axis = new CrossPlatformInputManager.VirtualAxis(axisName);
                CrossPlatformInputManager.RegisterVirtualAxis(m_Axis);
            }
            else
            {
                m_Axis = CrossPlatformInputManager.VirtualAxisReference(axisName);
            }
            FindPairedButton();
        }


        void FindPairedButton()
        {
            // Scans all active buttons of this type; when several others share axisName, the last
            // one found becomes the pair.
            var otherAxesButtons = FindObjectsOfType(typeof (AxisTouchButtonNGUI)) as AxisTouchButtonNGUI[];

            if (otherAxesButtons!=null)
            {
                for (int i = 0; i < otherAxesButtons.Length; i++)
                {
                    if (otherAxesButtons[i].axisName == axisName && otherAxesButtons[i] != this)
                    {
                        m_PairedWith = otherAxesButtons[i];
                    }
                }
            }
        }


        void OnDisable()
        {
            m_Axis.Remove();
        }


        public void OnPointerDown(PointerEventData data)
        {
            Move();
        }

        public void OnPointerUp(PointerEventData data)
        {
            Stop();
        }

        void OnPress(bool isPress)
        {
            if (isPress)
                Move();
            else
                Stop();
        }


        void Move()
        {
            if (m_PairedWith == null)
            {
                FindPairedButton();
            }
            // Moves one step of responseSpeed times the frame time: with 3 and 0.02 s the value
            // moves 0.06 toward axisValue per call, and it is called only on a press, not each
            // frame.
            m_Axis.Update(Mathf.MoveTowards(m_Axis.GetValue, axisValue, responseSpeed*Time.deltaTime));
        }


        void Stop ()
        {
            m_Axis.Update(Mathf.MoveTowards(m_Axis.GetValue, 0, responseSpeed*Time.deltaTime));
        }
    }
}
