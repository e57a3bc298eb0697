/*
 * Lets the user review, edit and delete custom environments in a checked list. A caller fills
 * Items and sets CurrentEnvironment before the form loads; Load copies Items into the list and
 * lays out the controls. Check changes enable Edit for exactly one checked entry and Delete for
 * one or more that exclude the current environment. Edits change the shared EnvironmentInfo
 * objects in place and are recorded in EditedItems, deletions in DeletedItems, and OK drops
 * deleted entries from EditedItems before closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
    public partial class EditCustomEnvironmentsForm : ShellDialogBase
    {
        public EditCustomEnvironmentsForm()
        {
            // The lists exist before InitializeComponent, so a caller can fill Items right after
            // construction and before Load reads it.
            Items = new List<EnvironmentInfo>();
            DeletedItems = new List<EnvironmentInfo>();
            EditedItems = new List<EnvironmentInfo>();
            InitializeComponent();
        }

        [Browsable(false)]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public string CurrentEnvironment { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public List<EnvironmentInfo> Items { get; private set; }

        [Browsable( false )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public List<EnvironmentInfo> DeletedItems { get; private set; }

        [Browsable( false )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public List<EnvironmentInfo> EditedItems { get; private set; }

        private void EditCustomEnvironmentsForm_Load( object sender, EventArgs e )
        {
            LoadEnvironmentList();
            AdjustSizesAndPositions();
        }

        private void clbEnvironments_ItemCheck( object sender, ItemCheckEventArgs e )
        {
            ProcessItemCheck(e);
        }

        private void btnEdit_Click( object sender, EventArgs e )
        {
            ProcessItemEdit();
        }

        private void btnDelete_Click( object sender, EventArgs e )
        {            
            // Indices are removed from highest to lowest so each removal leaves the rest valid;
            // with items 1 and 3 checked, 3 goes first, whereas removing 1 first would shift the
            // old item 3 to index 2.
            foreach( int itemIndex in clbEnvironments.CheckedIndices.Cast<int>().OrderByDescending( i => i ).ToList() )
            {
                DeletedItems.Add( clbEnvironments.Items[ itemIndex ] as EnvironmentInfo );
                clbEnvironments.Items.RemoveAt( itemIndex );
            }
        }

        private void btnOK_Click( object sender, EventArgs e )
        {
            // An entry edited and later deleted leaves EditedItems here, so it appears only in
            // DeletedItems.
            DeletedItems.ForEach( env => EditedItems.RemoveAll( x => EqualityComparer<EnvironmentInfo>.Default.Equals( x, env ) ) );
            Close();
        }

        private void LoadEnvironmentList()
        {
            foreach( EnvironmentInfo ei in Items )
                clbEnvironments.Items.Add( ei );
        }

        private void ProcessItemCheck( ItemCheckEventArgs e )
        {
            // ItemCheck fires before CheckedItems reflects the change, so the new value is applied
            // by hand to build the resulting set.
            List<EnvironmentInfo> newCheckedEnvirionments = clbEnvironments.CheckedItems.Cast<EnvironmentInfo>().ToList();
            if( e.NewValue == CheckState.Checked )
                newCheckedEnvirionments.Add( (EnvironmentInfo)clbEnvironments.Items[e.Index] );
            else
                newCheckedEnvirionments.Remove( (EnvironmentInfo)clbEnvironments.Items[e.Index] );

            // Ordinal comparison of TradeServer with CurrentEnvironment keeps the current
            // environment from being deleted.
            bool hasCurrentEnv = newCheckedEnvirionments.Any( ei => string.CompareOrdinal( ei.TradeServer, CurrentEnvironment )==0 );
            btnDelete.Enabled = newCheckedEnvirionments.Count >=1 && !hasCurrentEnv;
            btnEdit.Enabled = newCheckedEnvirionments.Count == 1;
        }

        private void ProcessItemEdit()
        {
            if( clbEnvironments.CheckedItems.Count > 0 )
                using( EditCustomEnvironmentForm editForm = new EditCustomEnvironmentForm() )
                {
                    // Only the first checked entry is edited; the Edit button is enabled only when
                    // exactly one is checked.
                    EnvironmentInfo envInfo = clbEnvironments.CheckedItems[0] as EnvironmentInfo;
                    if( envInfo != null )
                    {
                        editForm.TradeServer = envInfo.TradeServer;
                        editForm.AuthenticationServiceUrl = envInfo.AuthenticationServiceUrl;

                        if( editForm.ShowDialog( this ) == DialogResult.OK &&
                            EnvironmentChanged( new EnvironmentInfo( editForm.TradeServer, editForm.AuthenticationServiceUrl ), envInfo ) )
                        {
                            // The list holds the same objects as Items, so these assignments also
                            // change the caller's entries.
                            envInfo.TradeServer = editForm.TradeServer;
                            envInfo.AuthenticationServiceUrl = editForm.AuthenticationServiceUrl;

                            EditedItems.Add( envInfo );
                        }
                    }
                }
        }

        private static bool EnvironmentChanged(EnvironmentInfo edited, EnvironmentInfo current)
        {
            return edited != current;
        }

        private void AdjustSizesAndPositions()
        {
            clbEnvironments.Top = lblEnvironmentsCaption.Top + lblEnvironmentsCaption.Height + 1;
            // Sizes the list so its gap above btnDelete equals the button's gap to the client
            // bottom: with client height 300, button top 260 and height 25, the gap is 15, so a
            // list at top 30 gets height 215 and ends at 245.
            clbEnvironments.Height = btnDelete.Top - clbEnvironments.Top - (ClientSize.Height - btnDelete.Top - btnDelete.Height );
        }
    }
}
