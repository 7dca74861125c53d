namespace qualelia.View.velveNor
{
    // ====================================================================================
    // class: GroupLineData
    // special overlay of line data, so that the subclass GroupLine has more functionality
    // ====================================================================================
    internal class GroupedLineData : LineData
    {
        // amount of grouped lines
        // set entirely externally
        public int GroupedAmount;

        // ================================================================================
        // GroupedLineData::GroupedLineData()
        // ================================================================================
        // Description:
        //  Constructor
        // ================================================================================
        public GroupedLineData( bool selected )
            : base()
        {
            // Set through the property, which resets the converter built by the base constructor,
            // so the check box matches the given selection.
            IsSelected = selected;
            GroupedAmount = 0;
        }

    }
}
