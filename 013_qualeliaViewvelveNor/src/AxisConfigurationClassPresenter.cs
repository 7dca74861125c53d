/*
 * Holds the editable tuning values for one joystick axis (dead zone, overlap, threshold,
 * sensitivity, curve coefficient, inversion) and tracks whether any of them has been edited. The
 * constructor writes the backing fields directly, so a freshly built object starts with no pending
 * changes. Each property setter compares the new value with the old one, and only a real change
 * sets HasPendingChanges and raises the change notification. That notification names only
 * "HasPendingChanges", not the property that was edited.
 */
using qualelia.CaptureCAM.Utility;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// Configuration class for one axis of the joystick.
    /// </summary>
    internal class AxisConfigurationClassPresenter : BaseBindingObject
    {
        /// <summary>
        /// These fields are written straight from the constructor, bypassing the setters, so
        /// loading stored values does not mark the axis as edited.
        /// </summary>
        private int deadZone;
        private int overlap;
        private int threshold;
        private float sensitivity;
        private float curve_coeff;
        private bool inverted;

        public AxisConfigurationClassPresenter(int axisNr, int deadZone, int overlap, int threshold,
            float sensitivity, float curveCoeff, bool inverted)
        {
            AxisNumber = axisNr;
            this.deadZone = deadZone;
            this.overlap = overlap;
            this.threshold = threshold;
            this.sensitivity = sensitivity;
            curve_coeff = curveCoeff;
            this.inverted = inverted;
            // The flag starts out false so that only edits made after construction count as
            // pending.
            HasPendingChanges = false;
        }

        public int AxisNumber { get; set; }

        public int DeadZone
        {
            get { return deadZone; }
            set
            {
                // Assigning the current value again leaves the flag alone. For example, DeadZone
                // going from 10 to 10 changes nothing and raises nothing.
                if (deadZone != value)
                {
                    deadZone = value;
                    HasPendingChanges = true;
                    RaisePropertyChanged("HasPendingChanges");
                }
            }
        }

        public int Overlap
        {
            get { return overlap; }
            set
            {
                if (overlap != value)
                {
                    overlap = value;
                    HasPendingChanges = true;
                    RaisePropertyChanged("HasPendingChanges");
                }
            }
        }

        public int Threshold
        {
            get { return threshold; }
            set 
            {
                if (threshold != value)
                {
                    threshold = value;
                    HasPendingChanges = true;
                    RaisePropertyChanged("HasPendingChanges");
                }
            }
        }

        public float Sensitivity
        {
            get { return sensitivity; }
            set
            {
                // Floats are compared exactly here. Setting 0.5f over 0.5f is ignored, but any
                // value differing even in its last bit counts as an edit.
                if (sensitivity != value)
                {
                    sensitivity = value;
                    HasPendingChanges = true;
                    RaisePropertyChanged("HasPendingChanges");
                }
            }
        }

        public float CurveCoeff
        {
            get { return curve_coeff; }
            set
            {
                if (curve_coeff != value)
                {
                    curve_coeff = value;
                    HasPendingChanges = true;
                    RaisePropertyChanged("HasPendingChanges");
                }
            }
        }

        public bool Inverted
        {
            get { return inverted; }
            set
            {
                if (inverted != value)
                {
                    inverted = value;
                    HasPendingChanges = true;
                    RaisePropertyChanged("HasPendingChanges");
                }
            }
        }

        /// <summary>
        /// Nothing in this class clears the flag after construction, so callers reset it through
        /// this setter. Setting it here raises no notification.
        /// </summary>
        public bool HasPendingChanges
        {
            get;
            set;
        }
    }
}
