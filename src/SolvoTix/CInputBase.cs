/*
 * Maps integer action ids to keyboard keys, two-key axes or named Unity input axes, answers key
 * and axis queries through Unity's Input, and persists the bindings as JSON. Init loads the file
 * or, failing that, builds defaults through the subclass's SetupDefaults, then keeps a cloned
 * snapshot in defaultSettings. Edits change only inputData in memory. SaveChanges writes the file
 * and takes a new snapshot, while DiscardSettings returns to the last snapshot.
 */
namespace SolvoTix
{
    using UnityEngine;
    using System;
    using System.IO;
    using System.Collections.Generic;

    public abstract class CInputBase<TInputData, TSerializer>
        where TInputData : CInputData, new()
        where TSerializer : CInputDataSerializer, new()
    {
        /// <summary>
        /// SetupDefaults walks these by casting the indices 0 to 2 to the enum, so the members must
        /// keep consecutive values starting at zero.
        /// </summary>
        protected enum EInputType
        {
            Buttons,
            Axis, 
            UnityAxis
        }

        private const string settingsFileName = "Input.json";

        /// <summary>
        /// Deep copy that only SaveDefaults assigns; DiscardSettings restores from it.
        /// </summary>
        private TInputData defaultSettings;
        protected TInputData inputData = new TInputData();

        public float MouseSensitivity
        {
            get { return this.inputData.MouseSensitivity; }
        }

        public bool MouseInvert
        {
            get { return this.inputData.MouseInvert; }
        }

        public void Init()
        {
            this.LoadData();
        }

        /// <summary>
        /// True when the key is held, went down or came up this frame. An unbound id logs an error
        /// through HaveBinding and gives false.
        /// </summary>
        public bool GetKeyAny(int pKeyId)
        {
            KeyCode? code = this.HaveBinding(pKeyId);
              
            if (null != code)
            {
                if (Input.GetKey((KeyCode)code)
                || Input.GetKeyDown((KeyCode)code) 
                || Input.GetKeyUp((KeyCode)code))
                {
                    return true;
                }
       
            }                 
            return false;
        }

        public bool GetKey(int pKeyId)
        {
            KeyCode? code = this.HaveBinding(pKeyId);
            return (code != null) ? Input.GetKey((KeyCode)code) : false;
        }

        public bool GetKeyDown(int pKeyId)
        {
            KeyCode? code = this.HaveBinding(pKeyId);
            return (code != null) ? Input.GetKeyDown((KeyCode)code) : false;
        }

        public bool GetKeyUp(int pKeyId)
        {
            KeyCode? code = this.HaveBinding(pKeyId);
            return (code != null) ? Input.GetKeyUp((KeyCode)code) : false;
        }

        public float GetAxisRaw(int pAxis)
        {
            CInputAxis inputAxis;

            // Key axes are checked before Unity axes, so an id present in both maps reads from its
            // keys.
            if (this.inputData.Axis.TryGetValue(pAxis, out inputAxis))
            {
                float result = 0;
                if (Input.GetKey(this.inputData.Axis[pAxis].Positive))
                {
                    result = 1;
                }

                // Checked after the positive key, so holding both keys gives -1 rather than 0.
                if (Input.GetKey(this.inputData.Axis[pAxis].Negative))
                {
                    result = -1;
                }

                return result;

            }

            string unityAxis;
            if (this.inputData.UnityAxis.TryGetValue(pAxis, out unityAxis))
            {
                return Input.GetAxisRaw(unityAxis);
            }

            // An id found in neither map logs an error and reads as 0.
            Debug.LogError(string.Format("Axis s id {0} není definována v Input Manageru", pAxis));
            return 0;
        }

        public void SetupDefaults()
        {
            // A fresh object drops every current binding and mouse setting. The snapshot is not
            // refreshed here; LoadData takes it afterwards.
            this.inputData = new TInputData();

            for (int i = 0; i < Enum.GetNames(typeof(EInputType)).Length; i++)
            {
                this.SetupDefaults((EInputType)i);
            }

            this.SaveData();
        }

        public void SaveChanges()
        {
            // The file is written first and the snapshot taken second, so a later DiscardSettings
            // returns to exactly what was saved.
            this.SaveData();
            this.SaveDefaults();
        }

        /// <summary>
        /// Restores the state captured by the last SaveDefaults.
        /// </summary>
        public void DiscardSettings()
        {
            // inputData takes the snapshot object itself. Re-cloning it at once gives the snapshot
            // a separate copy again, so edits after a discard cannot alter what the next discard
            // restores. Nothing is written to the file.
            this.inputData = this.defaultSettings;
            this.SaveDefaults();
        }

        public void SetMouseInvert(bool pState)
        {
            this.inputData.MouseInvert = pState;
        }

        public void SetMouseSensitivity(float pValue)
        {
            // The value is kept within the subclass's bounds: with bounds 1 and 10, a value of 12
            // is stored as 10. Like the other setters, it reaches the file only through
            // SaveChanges or SetupDefaults.
            this.inputData.MouseSensitivity = Mathf.Clamp(pValue, GetMinSensitivity(), GetMaxSensitivity());
        }

        public KeyCode GetKeyCode(int pKeyId)
        {
            KeyCode code;
            if (this.inputData.Buttons.TryGetValue(pKeyId, out code))
            {
                return code;
            }

            // For an unknown id, the out value is default(KeyCode), which is KeyCode.None, and
            // unlike HaveBinding no error is logged.
            return code;
        }

        public KeyCode GetKeyCode(int pKeyId, bool pPositive)
        {
            CInputAxis value;
            if (this.inputData.Axis.TryGetValue(pKeyId, out value))
            {
                return (pPositive)? value.Positive : value.Negative;
            }

            // Unknown axis ids give KeyCode.None.
            return KeyCode.None;
            
        }

        public void ChangeButtonKey(int pButton, KeyCode pKeyCode)
        {
            if (this.inputData.Buttons.ContainsKey(pButton))
            {
                // The key is first cleared from every button and axis that uses it, then bound
                // here. Flushing after the assignment would clear the new binding as well.
                this.FlushKey(pKeyCode);
                this.inputData.Buttons[pButton] = pKeyCode;
            }
            else
            {
                // An unknown button id is not added; this call only logs the missing-binding
                // error.
                this.HaveBinding(pButton);
            }
        }

        public void ChangeAxis(int pId, KeyCode? pPositiveKeyCode, KeyCode? pNegativeKeyCode)
        {
            CInputAxis axis;
            if (!this.inputData.Axis.TryGetValue(pId, out axis))
            {
                Debug.LogWarning(string.Format("Axis s id {0} neexistuje", pId));
                return;
            }

            // A null argument leaves that side of the axis unchanged. axis is the stored object,
            // so assigning its keys updates the binding in place.
            if (pPositiveKeyCode.HasValue)
            {
                this.FlushKey(pPositiveKeyCode.Value);
                axis.Positive = pPositiveKeyCode.Value;
            }

            if (pNegativeKeyCode.HasValue)
            {
                // If both arguments are the same key, this flush clears the positive side just
                // set, leaving the key bound only as negative.
                this.FlushKey(pNegativeKeyCode.Value);
                axis.Negative = pNegativeKeyCode.Value;
            }
        }

        public bool LockCursor
        {
            get { return Cursor.lockState == CursorLockMode.Locked; }
            set
            {
                // Visibility is set on every call; the lock mode is written only when it differs
                // from the requested one.
                Cursor.visible = !value;
                if (Cursor.lockState == (value ? CursorLockMode.Locked : CursorLockMode.None))
                {
                    return;
                }
                Cursor.lockState = value
                    ? CursorLockMode.Locked : CursorLockMode.None;
            }
        }

        public abstract float GetMinSensitivity();

        public abstract float GetMaxSensitivity();

        /// <summary>
        /// Called once per EInputType on a fresh inputData. AddButton, AddAxis and AddUnityAxis
        /// fill inputData and log an error for repeated ids.
        /// </summary>
        protected abstract void SetupDefaults(EInputType pType);

        /// <summary>
        /// The settings file name is also used as a directory under persistentDataPath, so the file
        /// ends up at Input.json/Input.json. Streaming assets are read-only on a device.
        /// </summary>
        private string GetPathToConfigFile()
        {
            string directory = Path.Combine(Application.persistentDataPath, settingsFileName);

            // Creating the folder here lets SaveData write the file on the first run.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            return Path.Combine(directory, settingsFileName);
        }

        private void LoadData()
        {
            var pathToFile = this.GetPathToConfigFile();
            // A missing file leads to SetupDefaults, which builds and writes defaults; the
            // snapshot is taken at the end of the method.
            if (File.Exists(pathToFile))
            {
                var content = File.ReadAllText(pathToFile);

                TSerializer helper = null;
                try
                {
                    // JsonUtility throws on malformed text; the catch leaves helper null.
                    helper = JsonUtility.FromJson<TSerializer>(content);
                }
                catch (Exception)
                {
                    // Text that is not JSON is handled as an empty file below.
                }

                // For an unreadable config, defaults replace it on disk and a snapshot is taken.
                // The early return skips the final SaveDefaults.
                if (helper == null)
                {
                    Debug.LogError("Nepodařilo se načíst config");
                    this.SetupDefaults();
                    this.SaveDefaults();
                    return;
                }

                // Each map is rebuilt from its flat array; Dictionary.Add throws if the file
                // repeats an id within one array.
                this.inputData.Buttons = new Dictionary<int, KeyCode>(new IntDictionaryComparer());
                for (int i = 0; i < helper.Buttons.Length; i++)
                {
                    this.inputData.Buttons.Add(helper.Buttons[i].Key, helper.Buttons[i].Value);
                }

                this.inputData.Axis = new Dictionary<int, CInputAxis>(new IntDictionaryComparer());
                for (int i = 0; i < helper.Axis.Length; i++)
                {
                    this.inputData.Axis.Add(helper.Axis[i].Key, helper.Axis[i].Value);
                }

                this.inputData.UnityAxis = new Dictionary<int, string>(new IntDictionaryComparer());
                for (int i = 0; i < helper.UnityAxis.Length; i++)
                {
                    this.inputData.UnityAxis.Add(helper.UnityAxis[i].Key, helper.UnityAxis[i].Value);
                }

                // Runs after the maps are filled, so overrides can read extra TSerializer fields
                // alongside the loaded bindings.
                this.LoadAditionalData(helper);
            }
            else
            {
                Debug.LogError("Nepodařilo se najít soubor s configem");
                this.SetupDefaults();
            }

            this.SaveDefaults();
        }

        protected virtual void LoadAditionalData(TSerializer pHelper)
        {
            // Mouse settings come straight from the file without clamping; only
            // SetMouseSensitivity applies the bounds.
            this.inputData.MouseSensitivity = pHelper.MouseSensitivity;
            this.inputData.MouseInvert = pHelper.MouseInvert;
        }

        private void SaveDefaults()
        {
            // Clone gives the snapshot its own dictionaries and axis objects, so later edits to
            // inputData do not reach it.
            this.defaultSettings = (TInputData)this.inputData.Clone();
        }

        protected virtual TSerializer GetCurrentHelper()
        {
            TSerializer helper = new TSerializer()
            {
                Buttons = new CInputDataSerializer.SButtonSerializer[this.inputData.Buttons.Count],
                Axis = new CInputDataSerializer.SAxisSerializer[this.inputData.Axis.Count],
                UnityAxis = new CInputDataSerializer.SUnityAxisSerializer[this.inputData.UnityAxis.Count],
            };

            // One index is reused and reset for each map, filling each array in the dictionary's
            // enumeration order. The counts match because each array was sized from the same
            // dictionary.
            int i = 0;
            foreach (var item in this.inputData.Buttons)
            {
                helper.Buttons[i] = new CInputDataSerializer.SButtonSerializer()
                {
                    Key = item.Key,
                    Value = item.Value
                };
                i++;
            }

            i = 0;
            foreach (var item in this.inputData.Axis)
            {
                helper.Axis[i] = new CInputDataSerializer.SAxisSerializer()
                {
                    Key = item.Key,
                    Value = item.Value
                };
                i++;
            }

            i = 0;
            foreach (var item in this.inputData.UnityAxis)
            {
                helper.UnityAxis[i] = new CInputDataSerializer.SUnityAxisSerializer()
                {
                    Key = item.Key,
                    Value = item.Value
                };
                i++;
            }

            helper.MouseSensitivity = this.inputData.MouseSensitivity;
            helper.MouseInvert = this.inputData.MouseInvert;

            return helper;
        }

        private void SaveData()
        {
            var pathToFile = this.GetPathToConfigFile();

            TSerializer helper = this.GetCurrentHelper();

            string settingsToSave = JsonUtility.ToJson(helper);
            // Overwrites the whole file with the current bindings.
            File.WriteAllText(pathToFile, settingsToSave);
        }

        private KeyCode? HaveBinding(int pButton)
        {
            KeyCode result;
            // A button bound to KeyCode.None still counts as bound and returns None; only an id
            // missing from Buttons gives null.
            if (this.inputData.Buttons.TryGetValue(pButton, out result))
            {
                return result;
            }

            Debug.LogError(string.Format("Key s id {0} není definován!", pButton));
            return null;
        }

        /// <summary>
        /// The default KeyCode.None registers the action without a key; a repeated id keeps its
        /// first binding.
        /// </summary>
        protected void AddButton(int pid, KeyCode pKeyCode = KeyCode.None)
        {
            if (!this.inputData.Buttons.ContainsKey(pid))
            {
                this.inputData.Buttons.Add(pid, pKeyCode);
            }
            else
            {
                Debug.LogError(string.Format("Pokoušíš se znovu vložit button s id {0} do input manageru", pid));
            }
        }

        /// <summary>
        /// The parameter order is negative then positive, the reverse of ChangeAxis.
        /// </summary>
        protected void AddAxis(int pAxisId, KeyCode pNegativeKey = KeyCode.None, KeyCode pPositiveKey = KeyCode.None)
        {
            if (!this.inputData.Axis.ContainsKey(pAxisId))
            {
                this.inputData.Axis.Add(pAxisId, new CInputAxis { Positive = pPositiveKey, Negative = pNegativeKey });
            }
            else
            {
                Debug.LogError(string.Format("Pokoušíš se znovu vložit axis s id {0} do input manageru", pAxisId));
            }
        }

        protected void AddUnityAxis(int pAxisId, string pUnityAxis)
        {
            if (!this.inputData.UnityAxis.ContainsKey(pAxisId))
            {
                this.inputData.UnityAxis.Add(pAxisId, pUnityAxis);
            }
            else
            {
                Debug.LogError(string.Format("Pokoušíš se znovu vložit axis s id {0} do input manageru", pAxisId));
            }
        }

        private void FlushKey(KeyCode pKey)
        {
            // Matching ids are collected first, because assigning through the indexer while
            // enumerating the same dictionary invalidates the enumerator.
            var keysToFlush = new List<int>();
            foreach (var item in this.inputData.Buttons)
            {
                if (item.Value == pKey)
                {
                    keysToFlush.Add(item.Key);
                }
            }

            foreach (var key in keysToFlush)
            {
                this.inputData.Buttons[key] = KeyCode.None;
            }

            // Axis entries are changed through their objects rather than replaced, so this
            // dictionary can be edited while it is enumerated.
            foreach (var item in this.inputData.Axis)
            {
                if (item.Value.Negative == pKey)
                {
                    item.Value.Negative = KeyCode.None;
                }

                if (item.Value.Positive == pKey)
                {
                    item.Value.Positive = KeyCode.None;
                }
            }
        }
    }
}
