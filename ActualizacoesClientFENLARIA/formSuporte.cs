/*
 * Lists distinct install timestamps from the local SQL Server CE table suporte in two grids: rows
 * whose filename is 'wsuporte.exe' go to gridSuporte, all others to gridActualizacoes. On load,
 * both grids get Data and Hora columns and are then filled by CarregaSuporte, which the refresh
 * button also calls. Each delete handler asks for confirmation, deletes every table row with the
 * selected date and time on the same side of that filename split, and then drops the grid row.
 * Every operation opens and disposes its own connection built from MainMod.connLocal.
 */
using WinJalridorLib;
using System;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using System.Drawing.Imaging;

namespace ActualizacoesClientFENLARIA
{
    public partial class formSuporte : System.Windows.Forms.Form
    {

        public formSuporte()
        {
            InitializeComponent();
            MainMod.SetIcon(this);
        }

        private void formSuporte_Load(System.Object sender, System.EventArgs e)
        {
            gridActualizacoes.MostraMenuContextoImage = false;
            // Columns are defined before CarregaSuporte runs because AdicionaLinha later passes
            // its values in the order Data, Hora.
            gridActualizacoes.CriaColuna("Data", "Data", typeof(DateTime), 80, "c", "dd-MM-yyyy", "", false, false);
            gridActualizacoes.CriaColuna("Hora", "Hora", typeof(DateTime), 40, "c", "HH:mm:ss", "", false, false);

            gridSuporte.MostraMenuContextoImage = false;
            gridSuporte.CriaColuna("Data", "Data", typeof(DateTime), 80, "c", "dd-MM-yyyy", "", false, false);
            gridSuporte.CriaColuna("Hora", "Hora", typeof(DateTime), 40, "c", "HH:mm:ss", "", false, false);

            CarregaSuporte();

            // Resets the cursor once both lists are loaded.
            Cursor.Current = Cursors.Default;
        }
        private void CarregaSuporte()
        {

            SqlCeConnection conn= new SqlCeConnection();
            SqlCeCommand cmd = new SqlCeCommand();
            conn.ConnectionString = MainMod.connLocal;
            conn.Open();

            // Distinct collapses several file rows sharing one date and time into a single grid
            // row, newest first.
            cmd.CommandText = "Select distinct Data,Hora from suporte where filename='wsuporte.exe' Order by Data Desc,Hora Desc";
            cmd.Connection = conn;
            SqlCeDataReader dr = cmd.ExecuteReader();

            // The grid is cleared before filling, so a repeat call from the refresh button
            // replaces the rows rather than appending to them.
            gridSuporte.LimpaTudo();
            while (dr.Read())
            {
                gridSuporte.AdicionaLinha(dr["Data"].ToString(), dr["Hora"].ToString());
            }
            dr.Close();

            // The command is reused only after the first reader is closed. Under SQL null rules, a
            // row with a NULL filename matches neither this filter nor the first one, so it
            // appears in neither grid.
            cmd.CommandText = "Select distinct Data,Hora from suporte where filename<>'wsuporte.exe' Order by Data Desc,Hora Desc";
            dr = cmd.ExecuteReader();

            gridActualizacoes.LimpaTudo();
            while (dr.Read())
            {
                gridActualizacoes.AdicionaLinha(dr["Data"].ToString(), dr["Hora"].ToString());
            }
            dr.Close();
            dr.Dispose();

            cmd.Dispose();
            conn.Close();
            conn.Dispose();
        }
        private void butCancelar_Click(System.Object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void butRefreshVersaoInstalada_Click(object sender, EventArgs e)
        {
            CarregaSuporte();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // With an empty grid or no selection the handler returns without prompting.
            if (gridSuporte.Rows.Count == 0) return;
            if (gridSuporte.RegistoSeleccionado == null) return;
            // Only a result of 1 proceeds to the delete.
            if (Efun.AlertB("Confirma a eliminação do registo?", "Eliminar", "ask", "Sim", "Não")==1)
            {
                DateTime data;
                string sData;
                string sHora;
                // Values are reformatted to the yyyy-MM-dd and HH:mm:ss text used as parameters,
                // e.g. a time of 9:05:07 becomes "09:05:07".
                data = Convert.ToDateTime(gridSuporte.RegistoSeleccionado["data"]);
                sData = data.ToString("yyyy-MM-dd");
                sHora =Convert.ToDateTime(gridSuporte.RegistoSeleccionado["hora"]).ToString("HH:mm:ss");

                SqlCeConnection conn= new SqlCeConnection();
                SqlCeCommand cmd = new SqlCeCommand();
                conn.ConnectionString = MainMod.connLocal;
                conn.Open();
                // Removes every wsuporte.exe row with that date and time, which is the whole group
                // that the distinct query showed as one line.
                cmd.CommandText = "Delete from suporte Where data=@data and hora=@hora and filename='wsuporte.exe'";
                cmd.Parameters.AddWithValue("@data", sData);
                cmd.Parameters.AddWithValue("@hora", sHora);
                cmd.Connection = conn;
                cmd.ExecuteNonQuery();
                // The grid row is removed only after ExecuteNonQuery returns without throwing.
                gridSuporte.EliminaLinhasSeleccionadas();
                cmd.Dispose();
                conn.Close();
                conn.Dispose();
            }
        }

        private void butEliminaractualizacoes_Click(object sender, EventArgs e)
        {
            if (gridActualizacoes.Rows.Count == 0) return;
            if (gridActualizacoes.RegistoSeleccionado == null) return;
            if (Efun.AlertB("Confirma a eliminação do registo?", "Eliminar", "ask", "Sim", "Não") == 1)
            {
                DateTime data;
                string sData;
                string sHora;
                data = Convert.ToDateTime(gridActualizacoes.RegistoSeleccionado["data"]);
                sData = data.ToString("yyyy-MM-dd");
                sHora = Convert.ToDateTime(gridActualizacoes.RegistoSeleccionado["hora"]).ToString("HH:mm:ss");

                SqlCeConnection conn = new SqlCeConnection();
                SqlCeCommand cmd = new SqlCeCommand();
                conn.ConnectionString = MainMod.connLocal;
                conn.Open();
                // The <> filter keeps this delete off wsuporte.exe rows that share the same date
                // and time.
                cmd.CommandText = "Delete from suporte Where data=@data and hora=@hora and filename<>'wsuporte.exe'";
                cmd.Parameters.AddWithValue("@data", sData);
                cmd.Parameters.AddWithValue("@hora", sHora);
                cmd.Connection = conn;
                cmd.ExecuteNonQuery();
                gridActualizacoes.EliminaLinhasSeleccionadas();
                cmd.Dispose();
                conn.Close();
                conn.Dispose();
            }
        }

    }
}
