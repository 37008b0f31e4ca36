/*
 * Owns the list of active controls and drives them each frame. Additions and removals are queued
 * so the Controls list is never changed while it is being iterated. Update first checks whether
 * the mouse is over any enabled control, then adds queued controls and initializes them, updates
 * every enabled control, and finally removes queued controls. RegisterControl calls Awake at once,
 * before Initialize, which waits for the next Update.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LD39.UI
{
    public class UiManager
    {
        public List<Control> Controls;

        public bool MouseIsOverUi { get; private set; }

        private readonly List<Control> _toRegister;
        private readonly List<Control> _toUnregister;
        
        public UiManager()
        {
            Controls = new List<Control>();
            _toRegister = new List<Control>();
            _toUnregister = new List<Control>();
        }
        
        public void Update(float deltaTime)
        {
            MouseIsOverUi = false;
            foreach (var control in Controls)
            {
                if (!control.IsEnabled)
                    continue;

                // Stops at the first enabled control that is hit. Controls still waiting to be
                // registered are not tested.
                MouseIsOverUi = control.HitTest(Input.MousePosition);

                if (MouseIsOverUi)
                    break;
            }

            if (_toRegister.Count > 0)
            {
                foreach (var control in _toRegister)
                {
                    // A control that is already active is not added or initialized again.
                    if (!Controls.Contains(control))
                    {
                        Controls.Add(control);
                        control.Initialize();
                    }
                }
                _toRegister.Clear();
            }

            if (Controls.Count > 0)
            {
                foreach (var control in Controls)
                {
                    if (!control.IsEnabled)
                        continue;

                    control.Update(deltaTime);
                }
            }

            // Removals run after the update loop, so a control unregistered from an OnClick leaves
            // Controls without changing it mid-foreach, which would throw
            // InvalidOperationException.
            if (_toUnregister.Count > 0)
            {
                foreach(var control in _toUnregister)
                {
                    if (Controls.Contains(control))
                    {
                        Controls.Remove(control);
                    }
                }
                _toUnregister.Clear();
            }
        }

        public void RegisterControl(Control newControl)
        {
            if (newControl != null && !_toRegister.Contains(newControl))
            {
                _toRegister.Add(newControl);
                newControl.Awake();
            }
        }

        public void UnRegisterControl(Control control)
        {
            if(control != null && !_toUnregister.Contains(control))
            {
                _toUnregister.Add(control);
            }
        }

        public void Clear()
        {
            // Only queues the controls for removal at the next Update. They are not disposed and
            // stay in AllControls.
            _toUnregister.AddRange(Controls);
        }

        public void Draw(SpriteBatch sb)
        {
            foreach (var control in Controls)
            {
                if (!control.IsEnabled)
                    continue;

                control.Draw(sb);
            }
        }
    }
}
