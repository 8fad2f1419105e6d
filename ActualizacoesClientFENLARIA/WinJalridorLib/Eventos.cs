/*
 * Delegate types for grid events. The ref parameters let a handler write values back for the
 * raiser to read after the call.
 */
using System.Data;

namespace WinJalridorLib {
    // The events WinGrid raises; sender is the WinGrid.
    public delegate void GridDoubleClickEventHandler(object sender);
    public delegate void GridRowSelClickEventHandler(object sender, DataRow row);
    /// <summary>
    /// cancela is passed by ref, so the handler's assignment is visible to the caller once the
    /// handler returns.
    /// </summary>
    public delegate void GridEliminaVariasLinhasEventHandler(object sender, DataRow row, ref bool cancela);
    public delegate void GridCarregaRegistoSQLEventHandler(object sender, ref DataRow row, ref bool ignora);
    public delegate void GridCheckedChangeEventHandler(object sender, string coluna, DataRow row);
    public delegate void GridBeginMultiChecked(object sender, string coluna);
    public delegate void GridEndMultiChecked(object sender, string coluna, DataRow[] rows);
    public delegate void GridCellButtonClick(object sender, string coluna, DataRow row);
}
