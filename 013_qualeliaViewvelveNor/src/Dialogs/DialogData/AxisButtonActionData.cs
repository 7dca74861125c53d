/*
 * Describes one action that can be mapped to an axis button: a key built from the id, caption, key
 * text, image, parent and visibility, plus either a plain handler or a parameterized delegate. It
 * also keeps an array of parameter objects for each button. SetPars activates the new parameters
 * and disposes any it replaces, CleanPars disposes and removes them, and Dispose drops the
 * handlers and disposes every stored parameter. The constructor that takes only a caption and an
 * image builds the none action and records it in the static NoneActionData, so the last one built
 * is the one returned.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using qualelia.Logging;

namespace qualelia.View.velveNor.Dialogs.DialogData
{
    public class AxisButtonActionData : IDisposable
    {
        #region Constants
        public const string NoneActionKeyDescr = "NoneAction";
        #endregion
        #region Members
        /// <summary>
        /// IsViewSpecific is true only for actions whose key id is in this list.
        /// </summary>
        private static List<int> ViewSpecificActionKeyIds = new List<int>() { 27 };
        /// <summary>
        /// Holds the parameters for each button. It is created on the first SetPars call; until
        /// then GetPars and CleanPars see null and return early.
        /// </summary>
        private Dictionary<IAxisButtonData, IAxisButtonActionParameter[]> pars;
        #endregion
        #region Properties
        public static AxisButtonActionData NoneActionData { get; private set; }
        public AxisButtonActionKey ActionKey { get; private set; }
        public Action Handler { get; set; }
        public Delegate ParameterizedHandler { get; set; }
        public AxisButtonActionData CachedAction { get; set; }
        public bool IsViewSpecific
        {
            get
            {
                return ViewSpecificActionKeyIds.Contains(ActionKey.KeyId);
            }
        }
        #endregion

        #region constructors
        public AxisButtonActionData(string caption, Image image)
            : this(AxisButtonMappableActions.None, caption, NoneActionKeyDescr, true, image, null, null, null, true)
        { }

        public AxisButtonActionData(AxisButtonMappableActions actionId, string caption, string key, Image image, Action handler, bool isVisible = true)
            : this(actionId, caption, key, false, image, null, handler, null, isVisible)
        { }

        public AxisButtonActionData(AxisButtonMappableActions actionId, string caption, string key, Image image, AxisButtonActionData parent, Action handler, bool isVisible = true)
            : this(actionId, caption, key, false, image, parent, handler, null, isVisible)
        { }

        public AxisButtonActionData(AxisButtonMappableActions actionId, string caption, string key, Image image, Delegate parhandler, bool isVisible = true)
            : this(actionId, caption, key, false, image, null, null, parhandler, isVisible)
        { }

        public AxisButtonActionData(AxisButtonMappableActions actionId, string caption, string key, Image image, AxisButtonActionData parent, Delegate parhandler, bool isVisible = true)
            : this(actionId, caption, key, false, image, parent, null, parhandler, isVisible)
        { }

        /// <summary>
        /// The key is marked as having a handler when either delegate is set, or for the none
        /// action. Its parent id is null when there is no parent or the parent has no key, and its
        /// last argument records whether the handler is parameterized.
        /// </summary>
        private AxisButtonActionData(AxisButtonMappableActions actionId, string caption, string key, bool isNoneAction, Image image, AxisButtonActionData parent, Action handler, Delegate parhandler, bool isVisible)
        {
            ActionKey = new AxisButtonActionKey(
                actionId,
                caption,
                key,
                (handler != null || parhandler != null) || isNoneAction,
                image,
                parent != null ? parent.ActionKey != null ? parent.ActionKey.KeyId : (int?)null : null,
                isVisible,
                parhandler != null);
            Handler = handler;
            ParameterizedHandler = parhandler;
            if (isNoneAction)
            {
                NoneActionData = this;
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Returns false when there is no key; otherwise compares the key id.
        /// </summary>
        public bool IsKeyOfThis(int keyId)
        {
            if (ActionKey == null)
            {
                return false;
            }
            return ActionKey.KeyId == keyId;
        }

        public bool IsKeyOfThis(AxisButtonMappableActions keyId)
        {
            return IsKeyOfThis((int)keyId);
        }

        /// <summary>
        /// Returns false when either key is missing.
        /// </summary>
        public bool IsKeyOfThis(AxisButtonActionKey key)
        {
            if (key == null || ActionKey == null)
            {
                return false;
            }
            return ActionKey == key;
        }

        /// <summary>
        /// Returns false for a null mapping or for one without a button action; otherwise compares
        /// that action with this key.
        /// </summary>
        public bool IsInMapping(AxisButtonMappingData mapping)
        {
            if (mapping == null || mapping.ButtonAction == null)
            {
                return false;
            }
            return IsKeyOfThis(mapping.ButtonAction);
        }

        #endregion
        #region IDisposable

        public void Dispose()
        {
            Handler = null;
            ParameterizedHandler = null;
            if (pars != null && pars.Values != null)
            {
                foreach (var pararray in pars.Values)
                {
                    if (pararray != null)
                    {
                        foreach (var parameter in pararray)
                        {
                            if (parameter != null)
                            {
                                parameter.Dispose();
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region IActionDataParameters
        /// <summary>
        /// Replaces the parameters for a button. Existing ones are disposed and nulled, then the
        /// array is resized to the new count and stored back, because Array.Resize gives a new
        /// array when the length changes. For example, three old parameters and one new one leave a
        /// one-element array, and each non-null new parameter is then activated. A null button
        /// returns once the dictionary exists, without storing anything.
        /// </summary>
        public void SetPars(IAxisButtonData button, params IAxisButtonActionParameter[] handlerpars)
        {
			if (pars == null)
			{
				pars = new Dictionary<IAxisButtonData, IAxisButtonActionParameter[]>();
			}
			if (button == null)
			{
				return;
			}
			// Counts the new parameters. A null array counts as zero, which leaves an empty array
			// for the button.
			var array = handlerpars != null ? handlerpars.Length : 0;
			IAxisButtonActionParameter[] existingpars = null;
			if (pars.TryGetValue(button, out existingpars))
			{ 
				//Dispose all parameter objects of the current key
				for (int i = 0; i < existingpars.Length; i++)
				{
					if (existingpars[i] != null)
					{
						existingpars[i].Dispose();
						existingpars[i] = null;
					}
				}
				//Adjust length of button related par values
				Array.Resize<IAxisButtonActionParameter>(ref existingpars, array);
				pars[button] = existingpars;
			}
			else
			{
				existingpars = new IAxisButtonActionParameter[array];
				pars.Add(button, existingpars);
			}
			if (array > 0)
			{
				for (int i = 0; i < handlerpars.Length; i++)
				{
					var parobj = handlerpars[i];
					if (parobj == null)
					{
						existingpars[i] = null;
					}
					else
					{
						existingpars[i] = parobj;
						parobj.Activate();
					}
				}
			}
        }

		/// <summary>
		/// Disposes the button's parameters and removes its entry, so GetPars returns null for that
		/// button afterwards.
		/// </summary>
		public void CleanPars(IAxisButtonData button)
		{
			if (pars == null || button == null)
			{
				return;
			}
			IAxisButtonActionParameter[] existingpars = null;
			if (pars.TryGetValue(button, out existingpars))
			{
				//Dispose par objects
				if (existingpars != null)
				{
					foreach (var par in existingpars)
					{
						if (par != null)
						{
							par.Dispose();
						}
					}
				}
				//Erase from pars collection
				pars.Remove(button);
			}
		}

        /// <summary>
        /// Returns the stored array itself, not a copy, so changes made by the caller change the
        /// stored parameters.
        /// </summary>
        public IAxisButtonActionParameter[] GetPars(IAxisButtonData button)
        {
            if (pars == null || button == null)
            {
                return null;
            }
            IAxisButtonActionParameter[] params_;
            if(!pars.TryGetValue(button, out params_))
            {
                params_ = null;
            }
            return params_;
        }

        /// <summary>
        /// Indexes out of range give null; for example, index 2 on a two-element array returns
        /// null.
        /// </summary>
        public IAxisButtonActionParameter GetPar(IAxisButtonData button, int index)
        {
            var parArray = GetPars(button);
            if (parArray == null || parArray.Length <= index || index < 0)
            {
                return null;
            }
            return parArray[index];
        }

        /// <summary>
        /// Casts the parameter's ConfigSetting to T. A missing button, array, index, parameter or
        /// setting returns default(T). A failed cast is logged and also returns default, so asking
        /// for an int when the setting is a string gives 0.
        /// </summary>
        public T GetParValue<T>(IAxisButtonData buttondata, int index)
        {
            T value = default(T);
            if (buttondata == null)
            {
                return value;
            }
            var parArray = GetPars(buttondata);
            if (parArray == null || parArray.Length <= index || index < 0)
            {
                return value;
            }
            var par = parArray[index];
            if (par == null || par.ConfigSetting == null)
            {
                return value;
            }
            try
            {
                value = (T)par.ConfigSetting;
            }
            catch (Exception ex)
            {
                qualeliaLogger.Log(ex);
            }
            return value;
        }

        #endregion
    }
}
