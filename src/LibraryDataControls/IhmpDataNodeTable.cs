/*
 * Shows a filtered table of data nodes read from an XML file inside a titled frame, and lets edits
 * made to those nodes be saved back to the file or discarded. LoadXml must run first: it reads the
 * settings and the filter chain from its configuration node, loads every node level from the data
 * file into _DataNodeLevels, and filters them into _DataFiltrees, whose order gives the grid's
 * rows. When data-collector variables change, UpdateVariables pushes their values into the dynamic
 * filters and rebuilds the grid. Clicking a row makes that level the selected one and subscribes
 * to its change event, which enables the save and undo buttons. Save rereads the file and writes
 * back the values that differ, while undo reloads everything from the file.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using Milavik.Collecteur;
using Milavik.Ihmp.Data;
using System.Drawing;
using System.Xml;
using InterfacesControles;
using System.IO;
using System.Data;
using JalberexTools.xml;

namespace Jalberex.Ihmp.LibraryDataControls
{
    /// <summary>
    /// A user control that hosts a grid and two buttons, and that the surrounding screen drives
    /// through its data-collector, XML, property and news interfaces.
    /// </summary>
    public class IhmpDataNodeTable : System.Windows.Forms.UserControl, Milavik.Ihmp.Data.IControlApi, IIhmpXml, IControlApiOwnerCtrl, InterfacesControles.IPropertyControl, InterfacesControles.INews
    {
        #region Propriétés

        protected string _Hauteur;
        public string Hauteur
        {
            get { return _Hauteur; }
        }

        protected string _Largeur;
        public string Largeur
        {
            get { return _Largeur; }
        }

        protected string _PosX;
        public string PosX
        {
            get { return _PosX; }
        }

        protected string _PosY;
        public string PosY
        {
            get { return _PosY; }
        }

        protected string _AlignY;
        public string AlignX
        {
            get { return _AlignX; }
        }

        protected string _AlignX;
        public string AlignY
        {
            get { return _AlignY; }
        }

        protected string _IDRow; 
        public string IDRow
        {
            get { return _IDRow; }
        }

        /// <summary>
        /// The key under which this control is registered as a news in the parent screen's mailbox,
        /// and the value getName returns.
        /// </summary>
        protected string _NewsName;

        /// <summary>
        /// Both buttons are created in LoadXml, start disabled, and are enabled only after the
        /// selected level reports a changed node.
        /// </summary>
        protected Button _UndoButton = null;
        protected Button _SaveButton = null;
        protected string _MsgErreurDeSauvegarde;
        protected string _MsgErreurDeChargement;
        protected string _MsgConfirmationSauvegarde;
        protected string _MsgAnnulerModifs;
        protected string _TitreDG;

        /// <summary>
        /// The data file: read by LoadXml, read again on save and on undo, and overwritten on save.
        /// </summary>
        protected string _filename;

        /// <summary>
        /// Every top-level node level read from the data file, with its nested levels, before any
        /// filtering.
        /// </summary>
        protected List<ClassDataNodeLevel> _DataNodeLevels = new List<ClassDataNodeLevel>();
        /// <summary>
        /// The levels that passed the filter; item i is shown as row i of the grid, and row clicks
        /// are mapped back through this list.
        /// </summary>
        private List<ClassDataNodeLevel> _DataFiltrees = new List<ClassDataNodeLevel>();

        /// <summary>
        /// Describes where levels sit in the data file (DataNodePath), the element name of their
        /// nodes (DataNodeName) and, optionally, the description of the next nested level.
        /// </summary>
        protected ClassDataNodeLevelDescription _DataNodeLevelDescription = null;
        /// <summary>
        /// The filters in the chain whose KeyValueType is not "Text"; these are the ones handed to
        /// the data collector as variables.
        /// </summary>
        private List<ClassDataNodeFiltre> _ListeDesFiltresAvecVdc = null;

        /// <summary>
        /// The level of the row clicked last; its OnChangedDataNode event is bound to this control
        /// while it stays selected.
        /// </summary>
        private ClassDataNodeLevel _DataNodeLevelSelect = null;
        public ClassDataNodeLevel DataNodeLevelSelect
        {
            get { return _DataNodeLevelSelect; }
        }
        /// <summary>
        /// Row index of the last clicked row, kept so that undo can select the same row again after
        /// reloading.
        /// </summary>
        private int _SelectedLine;

        /// <summary>
        /// Root of the filter chain: each filter may carry a nested DataNodeFiltre that applies to
        /// the next nested level.
        /// </summary>
        protected ClassDataNodeFiltre _DataNodeFiltre = null;

        /// <summary>
        /// Either "Full" to show every column, or column indexes separated by ';' such as "0;2".
        /// </summary>
        protected string _ViewedColumns;
        protected string[] _ListeColonnesAVoir;

        #endregion

        #region Controles

        //=============================================================================
        //=============================================================================
        // Objets ou controles internes et leurs propriétés
        //=============================================================================
        //=============================================================================
        protected GroupBox _GB;            //groupBox de la table
        /// <summary>
        /// Read-only grid with sorting turned off, so row order stays the same as the order of
        /// _DataFiltrees.
        /// </summary>
        protected DataGrid _DG = new DataGrid(); // datagrid qui va contenir les données
        protected Panel _PaTableau;

        #endregion

        #region Méthodes

        #region Méthodes pour Mail

        //Recuperation de l'ecran parent utlisé dans la methode GestionSelectionDeLigne pour news
        private InterfacesControles.ClassNewsBoxEcran _MailBoxEcranParent = null;

        #endregion

        #region Méthodes pour IControlApi

        //retourne la liste des conditions necessaire a ce control
        //le control utilisera les valeurs des condition pour s'afficher
        //Cette liste ne sera apellé qu'une seul fois 
        //lors de l'initialisation de l'OVH
        public IList<Condition> ListeConditions()
        {
            return null;
        }

        //retourne la liste des variables necessaire a ce control
        //le control utilisera les valeurs des variables pour s'afficher
        //Cette liste ne sera apellé qu'une seul fois 
        //lors de l'initialisation de l'OVH
        public IList<VariableDC> ListeVariablesDC()
        {
            //on crée une liste pour recuperer les données
            List<VariableDC> temp = new List<VariableDC>();
            //on relie celle du node a la liste
            if (_ListeDesFiltresAvecVdc != null)
            {
                // Each dynamic filter is itself a VariableDC, so the filter objects are handed out
                // directly, and the same objects later come back as keys in UpdateVariables.
                foreach (ClassDataNodeFiltre element in _ListeDesFiltresAvecVdc)
                {
                    temp.Add(element);
                }
                //on retourne la liste
                return temp.AsReadOnly();

            }
            else return null;
        }

        /// <summary>
        /// la methode qui recupere les conditions et fait les actions nécessaires
        /// <param name="PasseAVrai">condition qui passe vrai</param>
        /// <param name="PasseAFaux">condition qui passe faux</param>
        /// </summary>
        public void UpdateConditions(List<Condition> passeAVrai, List<Condition> passeAFaux)
        {
        }

        /// <summary>
        /// la methode qui recupere les vdc et fait les actions nécessaires
        /// <param name="_VariablesDCEvol">tableau de variables DC changées</param>
        /// </summary>
        public void UpdateVariables(Dictionary<VariableDC, Evolution> _VariablesDCEvol)
        {
            Evolution evol;

            // Expects LoadXml to have run, since _ListeDesFiltresAvecVdc is null until then.
            foreach (ClassDataNodeFiltre element in _ListeDesFiltresAvecVdc)
            {
                if (_VariablesDCEvol.TryGetValue(element, out evol))
                {
                    // Only filters present in the dictionary get a new key value; e.g. a variable
                    // that evolves to 3 makes that filter match nodes whose CurrentValue is "3".
                    element.UpdateKeyValue(evol.value.ToString());
                }
            }

            // Filtering always restarts from the full _DataNodeLevels, so a level excluded by an
            // earlier value can reappear.
            _DataFiltrees = fExecutionFiltrage(_DataNodeLevels, _DataNodeFiltre);

            if (_DataFiltrees != null)
            {
                // An empty result unbinds the grid rather than building a table, because
                // ContructionTable reads the first level to create its columns.
                if (_DataFiltrees.Count != 0) ChargerTableau(_DataFiltrees);
                else ViderTableau();
            }

        }


        //retourne si UpdateConditions doit être utilisé
        public bool UseUpdateConditions()
        {
            // False, so the caller does not need to route condition changes to the empty
            // UpdateConditions.
            return false;
        }

        //retourne si UpdateVariables doit être utilisé
        public bool UseUpdateVariables()
        {
            // True, so the data collector calls UpdateVariables with the variables listed by
            // ListeVariablesDC.
            return true;
        }

        #endregion

        #region Méthodes pour IIhmpXML

        /// <summary>
        /// Builds the whole control from its configuration node: settings and texts first, then the
        /// frame, then the data loaded from _filename, the filtering, the grid and the buttons, and
        /// finally the first fill of the grid.
        /// </summary>
        public void LoadXml(System.Xml.XmlNode curNode, System.IO.StringWriter strWr)
        {
            //instancement des bouttons
            _UndoButton = new Button();
            _SaveButton = new Button();

            //recuperation des informations sur le control

            _PosX = XmlDataTools.ReadAttributeTextValue(curNode, "PosX", strWr);
            _PosY = XmlDataTools.ReadAttributeTextValue(curNode, "PosY", strWr);
            _Hauteur = XmlDataTools.ReadAttributeTextValue(curNode, "Height", strWr);
            _Largeur = XmlDataTools.ReadAttributeTextValue(curNode, "Width", strWr);
            _IDRow = XmlDataTools.ReadAttributeTextValue(curNode, "Row", strWr);
            _filename = XmlDataTools.ReadAttributeTextValue(curNode, "filename", strWr);
            _NewsName = XmlDataTools.ReadAttributeTextValue(curNode, "NewsName", strWr);

            // Read before any grid is built, because gestionApparenceDataTable relies on it to
            // choose the visible columns.
            _ViewedColumns = XmlDataTools.ReadAttributeTextValue(curNode, "ViewedColumns", strWr);

            _SaveButton.Text = XmlDataTools.ReadNodeTextValue(curNode, "ButtonSaveText", strWr);
            _UndoButton.Text = XmlDataTools.ReadNodeTextValue(curNode, "ButtonUndoText", strWr);

            _MsgConfirmationSauvegarde = XmlDataTools.ReadNodeTextValue(curNode, "MsgSaveText", strWr);
            _MsgErreurDeSauvegarde = XmlDataTools.ReadNodeTextValue(curNode, "MsgErrorSaveText", strWr);
            _MsgErreurDeChargement = XmlDataTools.ReadNodeTextValue(curNode, "MsgErrorLoadText", strWr);
            _MsgAnnulerModifs = XmlDataTools.ReadNodeTextValue(curNode, "MsgUndoText", strWr);

            _TitreDG = XmlDataTools.ReadNodeTextValue(curNode, "Title", strWr);


            //lecture des description des filtres et noeud de Data
            _DataNodeLevelDescription = IhmpXmlDataTools.ReadObject<ClassDataNodeLevelDescription>(curNode, "DataNodeLevel", strWr);
            // Both descriptions must be read before the data file is parsed, since the loading
            // loop and the filtering depend on them.
            _DataNodeFiltre = IhmpXmlDataTools.ReadObject<ClassDataNodeFiltre>(curNode, "DataNodeFiltre", strWr);

            //construction des controol externe

            //CadreTableau
            //on crée un cadre pour entourer notre tableau
            _GB = new GroupBox();
            _GB.Text = _TitreDG;
            //on lie le cadre a ce Control
            //comme ce control derive directement de UserControl on peut linker le cadre directement
            this.Controls.Add(_GB);
            // Filling the control means the frame follows the control's size, which
            // fConstruireControle later uses to lay out the grid and the buttons.
            _GB.Dock = DockStyle.Fill;
            _GB.Visible = true;
            // Clicking the frame registers this control as a news in the parent screen's mailbox,
            // the same way a grid click does.
            _GB.Click +=new EventHandler(_GB_Click);

            //remplissage du control interne

            //chargement du document
            XmlDocument doc = new XmlDocument();
            // With no resolver, the document does not fetch external resources such as DTDs or
            // entities while loading.
            doc.XmlResolver = null;
            doc.Load(_filename);

            if (_DataNodeLevelDescription != null)
            {
                ClassDataNodeLevel DataNodeLevel;
                // DataNodePath is an XPath run from the document's first child; every matching
                // node becomes one top-level level.
                foreach (XmlNode node in doc.ChildNodes[0].SelectNodes(_DataNodeLevelDescription.DataNodePath))
                {
                    DataNodeLevel = new ClassDataNodeLevel();

                    // The nodes read here are the cells of one grid row, in document order.
                    DataNodeLevel.IhmpDataNodes = IhmpXmlDataTools.ReadObjects<IhmpDataNode>(node, _DataNodeLevelDescription.DataNodeName, strWr);

                    // Nested levels are loaded only when the description goes one level deeper;
                    // otherwise DataNodeLevels stays unset for that level.
                    if (_DataNodeLevelDescription.DataNodeLevelDescription != null)
                        DataNodeLevel.DataNodeLevels = fChargerDataNodeLevels(_DataNodeLevelDescription.DataNodeLevelDescription, node, strWr);

                    _DataNodeLevels.Add(DataNodeLevel);                                                                                       
                }
            }

            // Filtering runs before the dynamic filters are listed, using whatever key values the
            // filters were read with.
            _DataFiltrees = fExecutionFiltrage(_DataNodeLevels, _DataNodeFiltre);
            // A null filter makes ListeFiltresDynamiques return an empty list, because the
            // exception inside it is caught.
            _ListeDesFiltresAvecVdc = ListeFiltresDynamiques(_DataNodeFiltre);

            //creation du datagrid static
            _DG.Height = _GB.Height - 10;
            // The grid is placed below the frame's caption; fConstruireControle replaces this
            // layout whenever the width or the height is set.
            _DG.Location = new Point(5, 20);
            _DG.Width = _GB.Width - 5;
            _DG.BorderStyle = BorderStyle.Fixed3D;
            _DG.AllowSorting = false;
            _DG.ReadOnly = true;
            // MouseUp and not a selection event, so the hit-test in GestionSelectionDeLigne sees
            // the exact click position.
            _DG.MouseUp += new MouseEventHandler(GestionSelectionDeLigne);

            //ajout du datagrid
            _GB.Controls.Add(_DG);
            _GB.Controls.Add(_UndoButton);
            _GB.Controls.Add(_SaveButton);

            // Nothing has been edited yet, so there is nothing to save or undo.
            _UndoButton.Enabled = _SaveButton.Enabled = false;

            _UndoButton.MouseUp +=new MouseEventHandler(GestionAnnulerSaisie);
            _SaveButton.MouseUp +=new MouseEventHandler(GestionValiderSaisie);

            if (_DataFiltrees != null)
            {
                if (_DataFiltrees.Count != 0) ChargerTableau(_DataFiltrees);
                else ViderTableau();
            }

        }

        #endregion

        #region Gestion des Bouttons

        /// <summary>
        /// Saves edits after the user confirms: rereads the file into a fresh tree, filters it with
        /// the current filter, and compares it position by position with the edited _DataFiltrees,
        /// writing each value that differs into the file.
        /// </summary>
        private void GestionValiderSaisie(object sender, MouseEventArgs e)
        {

            try
            {
                //recuperation des informations des NODE

                DialogResult result = MessageBox.Show(_MsgConfirmationSauvegarde, _MsgConfirmationSauvegarde, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                // Declining leaves the file and the buttons untouched.
                if (result == DialogResult.No) 
                    return;

                List<ClassDataNodeLevel> TempDataNodeLevels = new List<ClassDataNodeLevel>();

                StringWriter strWr;
                XmlDocument doc;
                ClassDataNodeLevel TempDataNode;


                String TempString;

                strWr = new StringWriter();
                doc = new XmlDocument();
                doc.XmlResolver = null;
                //chargement du document
                doc.Load(_filename);

                if (_DataNodeLevelDescription != null)
                {
                    // The tree is rebuilt from the file on disk, so the comparison is made against
                    // the last saved values and not against the in-memory copy.
                    foreach (XmlNode node in doc.ChildNodes[0].SelectNodes(_DataNodeLevelDescription.DataNodePath))
                    {
                        TempDataNode = new ClassDataNodeLevel();
                        // LoadXml is called on the top-level levels read here, whose CurNode is
                        // then walked to find the attributes to write.
                        TempDataNode.LoadXml(node, strWr);

                        TempDataNode.IhmpDataNodes = IhmpXmlDataTools.ReadObjects<IhmpDataNode>(node, _DataNodeLevelDescription.DataNodeName, strWr);

                        if (_DataNodeLevelDescription.DataNodeLevelDescription != null)
                            TempDataNode.DataNodeLevels = fChargerDataNodeLevels(_DataNodeLevelDescription.DataNodeLevelDescription, node, strWr);

                        TempDataNodeLevels.Add(TempDataNode);
                    }
                }

                // The comparison below relies on this list having the same order and length as
                // _DataFiltrees, which holds while the filter's key values match those used when
                // _DataFiltrees was built.
                List<ClassDataNodeLevel> ListeNodeAvecValeursChanges = fExecutionFiltrage(TempDataNodeLevels, _DataNodeFiltre);
                
                if (ListeNodeAvecValeursChanges != null)
                {
                    foreach (ClassDataNodeLevel DataNodeLevel in ListeNodeAvecValeursChanges)
                    {
                        foreach (IhmpDataNode DataNode in DataNodeLevel.IhmpDataNodes)
                        {
                            // Level and node are matched by index; e.g. if the file has "10" at
                            // row 0, node 2 and the grid has "12", then "12" is written back.
                            if (DataNode.CurrentValue != _DataFiltrees[ListeNodeAvecValeursChanges.IndexOf(DataNodeLevel)].IhmpDataNodes[DataNodeLevel.IhmpDataNodes.IndexOf(DataNode)].CurrentValue)
                            {
                                TempString = _DataFiltrees[ListeNodeAvecValeursChanges.IndexOf(DataNodeLevel)].IhmpDataNodes[DataNodeLevel.IhmpDataNodes.IndexOf(DataNode)].CurrentValue;

                                // The attribute to change is found by scanning the child nodes of
                                // CurNode for one whose DataName attribute equals the node's
                                // DataName, and then its DataCurrentValue attribute.
                                foreach (XmlNode node in DataNodeLevel.CurNode)
                                    foreach (XmlAttribute attr in node.Attributes)
                                    {
                                        if (attr.Name == "DataName")
                                        {
                                            if (attr.Value == DataNode.DataName)
                                            {
                                                foreach (XmlAttribute attr2 in node.Attributes)
                                                {
                                                    if (attr2.Name == "DataCurrentValue")
                                                    {
                                                        // Every child of CurNode that carries the same
                                                        // DataName receives the value.
                                                        attr2.Value = TempString;
                                                    }
                                                }

                                            }
                                        }
                                    }
                            }
                        }
                    }
                }

                // Saving happens even when no value differs, and any failure from here back to the
                // load shows the save-error message.
                doc.Save(_filename);

                _SaveButton.Enabled = _UndoButton.Enabled = false;
            }
            catch (Exception err)
            {
                MessageBox.Show(_MsgErreurDeSauvegarde + " : " + err.Message, _MsgErreurDeSauvegarde, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Discards edits after the user confirms: reloads every level from the file, refilters and
        /// redraws, then selects the same row again and reattaches the change handler to the newly
        /// loaded level.
        /// </summary>
        private void GestionAnnulerSaisie(object sender, MouseEventArgs e)
        {
            try
            {

                DialogResult result = MessageBox.Show(_MsgAnnulerModifs, _MsgAnnulerModifs, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.No)
                    return;

                StringWriter strWr;
                XmlDocument doc;
                ClassDataNodeLevel TempDataNode;

                strWr = new StringWriter();
                doc = new XmlDocument();
                doc.XmlResolver = null;
                //chargement du document
                doc.Load(_filename);

                if (_DataNodeLevelDescription != null)
                {
                    // The old level objects are dropped, so the handler attached to the previously
                    // selected level is no longer reachable from this control.
                    _DataNodeLevels.Clear();

                    foreach (XmlNode node in doc.ChildNodes[0].SelectNodes(_DataNodeLevelDescription.DataNodePath))
                    {
                        TempDataNode = new ClassDataNodeLevel();

                        TempDataNode.IhmpDataNodes = IhmpXmlDataTools.ReadObjects<IhmpDataNode>(node, _DataNodeLevelDescription.DataNodeName, strWr);

                        if (_DataNodeLevelDescription.DataNodeLevelDescription != null)
                            TempDataNode.DataNodeLevels = fChargerDataNodeLevels(_DataNodeLevelDescription.DataNodeLevelDescription, node, strWr);

                        _DataNodeLevels.Add(TempDataNode);
                    }
                }

                // Refiltering with the current filter values decides which rows the restored grid
                // shows.
                _DataFiltrees = fExecutionFiltrage(_DataNodeLevels, _DataNodeFiltre);

                if (_DataFiltrees != null)
                {
                    if (_DataFiltrees.Count != 0) ChargerTableau(_DataFiltrees);
                    else ViderTableau();
                }

                _SaveButton.Enabled = _UndoButton.Enabled = false;

                // If the reloaded list has fewer rows than _SelectedLine, the lookup below throws
                // and the load-error message is shown.
                _DG.Select(_SelectedLine);

                _DataNodeLevelSelect = GetDataNodeLevelFromDataGridSelectLine(_SelectedLine);
                // A new handler is needed because _DataNodeLevelSelect is now a fresh object read
                // from the file.
                _DataNodeLevelSelect.OnChangedDataNode += new EventIhmpDataNodeChanged(_DataNodeLevelSelect_OnChangedDataNode);

                // Raised without a null check, so with no subscriber it throws and the load-error
                // message is shown.
                UpdateNews(this);
            }
            catch (Exception err)
            {
                MessageBox.Show(_MsgErreurDeChargement + " : " + err.Message, _MsgErreurDeChargement, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        /// <summary>
        /// On each mouse-up in the grid: registers the control with the parent screen's mailbox
        /// once, and if a cell or row header was hit, makes that row's level the selected one and
        /// announces the change.
        /// </summary>
        private void GestionSelectionDeLigne(object sender, MouseEventArgs e)
        {
            //test si le control est visible
            if (this.Visible)
            {
                //Mise a jour des mailBox pour les news (des qu'il y a un click dans la DataGrid donc a l'ecran du node)

                if (_MailBoxEcranParent == null)
                {
                    // The mailbox is looked up four parents up; if any of those parents is missing
                    // this throws, since the call is not inside a try.
                    object FirstUserControl = this.Parent.Parent.Parent.Parent;//TabPaTableau -> PanelAvecColoris -> Panel -> UserControlParent

                    if (FirstUserControl is IEchangesControles)
                    {
                        _MailBoxEcranParent = ((IEchangesControles)FirstUserControl).GetMailBox();

                        // Registers this control only if no news with the same name exists yet, so
                        // a second control with the same NewsName is not added.
                        if (_MailBoxEcranParent.GetNews(_NewsName) == null)
                        {
                            _MailBoxEcranParent.AddNews(this);
                        }
                    }
                }//fin du test du node parent

            }//fin du test du visible

            // Clicks on headers or empty space do not change the selection.
            DataGrid.HitTestInfo TmpGridTest = _DG.HitTest(e.X, e.Y);

            if (TmpGridTest.Type == DataGrid.HitTestType.Cell || TmpGridTest.Type == DataGrid.HitTestType.RowHeader)
            {
                // A new delegate for the same method on the same instance compares equal, so this
                // removes the handler added earlier.
                if (_DataNodeLevelSelect != null)
                    _DataNodeLevelSelect.OnChangedDataNode -= new EventIhmpDataNodeChanged(_DataNodeLevelSelect_OnChangedDataNode);


                // Valid because sorting is disabled and the grid is filled from _DataFiltrees in
                // order, so grid row n is list item n.
                _DataNodeLevelSelect = GetDataNodeLevelFromDataGridSelectLine(TmpGridTest.Row);
                _SelectedLine = TmpGridTest.Row;

                _DataNodeLevelSelect.OnChangedDataNode += new EventIhmpDataNodeChanged(_DataNodeLevelSelect_OnChangedDataNode);

                // Errors from the listeners, or from raising the event with no subscriber, are
                // ignored so that a click never fails.
                try   { UpdateNews(this); }
                catch { }
            }
        }

        /// <summary>
        /// Called when a node of the selected level changes: the grid is rebuilt from _DataFiltrees
        /// so the new value shows, and saving or undoing becomes possible.
        /// </summary>
        private void _DataNodeLevelSelect_OnChangedDataNode(IhmpDataNode DataChanged)
        {
            try
            {
                ChargerTableau(_DataFiltrees);

                _SaveButton.Enabled = _UndoButton.Enabled = true;
            }
            catch { }
        }

        /// <summary>
        /// Throws for an index outside _DataFiltrees; the callers either catch it or pass a row
        /// index taken from the grid.
        /// </summary>
        private ClassDataNodeLevel GetDataNodeLevelFromDataGridSelectLine(Int32 Index)
        {
            return _DataFiltrees[Index];
        }

        /// <summary>
        /// Walks the chain of nested filters and collects, in order from the root, each one whose
        /// KeyValueType is not "Text"; e.g. a root typed "Text" whose child is typed otherwise
        /// yields only the child.
        /// </summary>
        private List<ClassDataNodeFiltre> ListeFiltresDynamiques(ClassDataNodeFiltre Filtre)
        {
            List<ClassDataNodeFiltre> returnList = new List<ClassDataNodeFiltre>();

            try
            {
                if (Filtre.KeyValueType != "Text")
                {
                    returnList.Add(Filtre);
                }

                // Recursion ends at the first filter without a nested DataNodeFiltre.
                if (Filtre.DataNodeFiltre != null)
                {
                    List<ClassDataNodeFiltre> TmpList = ListeFiltresDynamiques(Filtre.DataNodeFiltre);

                    if(TmpList != null)
                    {
                        foreach (ClassDataNodeFiltre TmpFiltre in TmpList)
                        {
                            returnList.Add(TmpFiltre);
                        }
                    }
                }

                return returnList;
            }
            catch (Exception)
            {
                // On an error the filters collected so far are returned; a null root gives an
                // empty list.
                return returnList;
            }
        }

        /// <summary>
        /// Rebuilds the grid's source from the given levels; if building the table fails, the grid
        /// keeps its previous content.
        /// </summary>
        private void ChargerTableau(List<ClassDataNodeLevel> ListeDonnees)
        {
            DataSet ds = ContructionTable(ListeDonnees);

            if (ds != null)
            {

                // The table style must be set up before binding so the grid uses the chosen
                // columns and widths.
                gestionApparenceDataTable(ds.Tables[0]);

                _DG.DataSource = ds.Tables[0];

            }

        }

        /// <summary>
        /// Unbinding clears the rows and leaves the table style in place.
        /// </summary>
        private void ViderTableau()
        {
            _DG.DataSource = null;
        }

        /// <summary>
        /// Returns true for every column when _ViewedColumns is "Full"; otherwise only for indexes
        /// listed in ListeColonnes, ignoring entries that are not integers.
        /// </summary>
        private bool ColumnIsVisible(int indexColumn, string[] ListeColonnes)
        {
            // ListeColonnes a des elements de la forme "i"
            // ou i est le numero de la colonne qui doit etre montree
            if (_ViewedColumns != "Full")
            {
                for (int i = 0; i < ListeColonnes.Length; i++)
                {
                    int val;
                    // E.g. with ListeColonnes {"0","2"}, columns 0 and 2 are shown and column 1 is
                    // hidden.
                    if (Int32.TryParse(ListeColonnes[i], out val))
                    {
                        if (val == indexColumn)
                            return true;
                    }
                }
                // si on n'a pas trouve la valeur de indexColumn dans ListeColonnes
                return false;
            }
            // si on a _ViewedColumns = "Full"
            else
                return true;
        }

        /// <summary>
        /// Builds a style with one read-only text column for each visible column of the table and
        /// makes it the grid's only style.
        /// </summary>
        private void gestionApparenceDataTable(DataTable dataTable)
        {
            //parametrage de l'apparence du datagrid

            DataGridTableStyle TS = new System.Windows.Forms.DataGridTableStyle();

            // The mapping name must equal the table name ("Result") for the grid to apply this
            // style.
            TS.MappingName = dataTable.TableName;

            // si on a une donnée comme paramètre
            if (_ViewedColumns != "Full")
            {
                char[] charSeparators = new char[] { ';' };
                // The split is capped at the column count, so extra entries stay joined in the
                // last piece; e.g. "0;1;2" on a two-column table gives {"0","1;2"} and only column
                // 0 parses.
                _ListeColonnesAVoir =  _ViewedColumns.Split(charSeparators, dataTable.Columns.Count);
            }

            TS.AllowSorting = false;

            for (int i = 0; i < dataTable.Columns.Count; i++)
            {
                if (ColumnIsVisible(i, _ListeColonnesAVoir))
                {
                    DataGridTextBoxColumn TBCS = new System.Windows.Forms.DataGridTextBoxColumn();
                    TBCS.ReadOnly = true;
                    TBCS.MappingName = dataTable.Columns[i].ColumnName;
                    TBCS.HeaderText = dataTable.Columns[i].ColumnName;
                    // Width grows with the header text, e.g. "Temp" gives 4 × 10 + 50 = 90 pixels.
                    TBCS.Width = dataTable.Columns[i].ColumnName.Length * 10 + 50;
                    TS.GridColumnStyles.Add(TBCS);
                }
            }

            // Clearing first leaves only one style mapped to "Result".
            _DG.TableStyles.Clear();
            _DG.TableStyles.Add(TS);
        }

        /// <summary>
        /// Turns levels into a one-table DataSet: one string column per node of the first level,
        /// headed by its DataText, and one row per level holding the nodes' CurrentValue in order.
        /// </summary>
        private DataSet ContructionTable(List<ClassDataNodeLevel> ListeDonnees)
        {
            DataSet ds = new DataSet();
            DataTable tableResult = new DataTable("Result");

            try
            {

                DataColumn Column;

                int indeColumns = 0;


                // Columns come only from the first level, so later levels are expected to have no
                // more nodes than it does.
                foreach (IhmpDataNode element in ListeDonnees[0].IhmpDataNodes)
                {
                    // A repeated header gets its position appended; e.g. two nodes both titled
                    // "Temp" give columns "Temp" and "Temp1".
                    if (tableResult.Columns.Contains(element.DataText))
                        Column = new DataColumn(element.DataText + indeColumns, System.Type.GetType("System.String"));
                    else
                        Column = new DataColumn(element.DataText, System.Type.GetType("System.String"));

                    tableResult.Columns.Add(Column);
                    indeColumns++;
                }

                indeColumns = 0;
                DataRow Row;

                foreach (ClassDataNodeLevel Nodes in ListeDonnees)
                {
                    Row = tableResult.NewRow();

                    for (int i = 0; i < Nodes.IhmpDataNodes.Count; i++)
                    {
                        // Cells are filled by position, so node i of every level goes into column
                        // i.
                        Row[i] = Nodes.IhmpDataNodes[i].CurrentValue;
                        indeColumns++;
                    }

                    tableResult.Rows.Add(Row);
                }

                ds.Tables.Add(tableResult);

                return ds;
            }
            catch (Exception)
            {
                // An empty list or a level with more nodes than there are columns ends up here,
                // and the caller then leaves the grid unchanged.
                return null;
            }

        }

        /// <summary>
        /// Registers this control as a news in the parent screen's mailbox, as a grid click does,
        /// but the mailbox it finds is not kept in _MailBoxEcranParent.
        /// </summary>
        private void _GB_Click(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                ClassNewsBoxEcran MailBoxEcranParent = null;

                object FirstUserControl = this.Parent.Parent.Parent.Parent;//TabPaTableau -> PanelAvecColoris -> Panel -> UserControlParent

                if (FirstUserControl is IEchangesControles)
                {
                    MailBoxEcranParent = ((IEchangesControles)FirstUserControl).GetMailBox();

                    if (MailBoxEcranParent.GetNews(_NewsName) == null)
                    {
                        MailBoxEcranParent.AddNews(this);
                    }
                }//fin du test du node parent

            }//fin du test du visible
        }

        private void IhmpDataNodeTable_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {

            }
        }

        /// <summary>
        /// Reads one nested level under CurNode and, through recursion, every level below it as the
        /// chain of descriptions requires.
        /// </summary>
        private List<ClassDataNodeLevel> fChargerDataNodeLevels(ClassDataNodeLevelDescription DtNodeLevelDescription, XmlNode CurNode, StringWriter strWr)
        {
            List<ClassDataNodeLevel> RetourneLevels = null;

            // A description without a path gives null, which then becomes the parent level's
            // DataNodeLevels.
            if (DtNodeLevelDescription.DataNodePath != null)
            {
                RetourneLevels = IhmpXmlDataTools.ReadObjects<ClassDataNodeLevel>(CurNode, DtNodeLevelDescription.DataNodePath, strWr);

                foreach (ClassDataNodeLevel DataLevel in RetourneLevels)
                {
                    DataLevel.IhmpDataNodes = IhmpXmlDataTools.ReadObjects<IhmpDataNode>(DataLevel.CurNode, DtNodeLevelDescription.DataNodeName, strWr);

                    if (DtNodeLevelDescription.DataNodeLevelDescription != null)
                    {

                        // Each nested level is searched from its own CurNode, so the data is read
                        // from that level's own subtree.
                        DataLevel.DataNodeLevels = fChargerDataNodeLevels(DtNodeLevelDescription.DataNodeLevelDescription, DataLevel.CurNode, strWr);
                    }
                }

            }

            return RetourneLevels;

        }

        /// <summary>
        /// Returns the levels that pass the filter chain: "*" keeps every level at this depth,
        /// otherwise a level is kept once for each of its nodes whose DataName equals KeyString and
        /// whose CurrentValue equals KeyValue.
        /// </summary>
        private List<ClassDataNodeLevel> fExecutionFiltrage(List<ClassDataNodeLevel> DataNodeLevels, ClassDataNodeFiltre DataNodeFiltre)
        {
            List<ClassDataNodeLevel> RetourneLevels = new List<ClassDataNodeLevel>();

            foreach (ClassDataNodeLevel DataLevel in DataNodeLevels)
            {
                // With "*" the nested filter is never applied, so the top levels are returned as
                // they are.
                if (DataNodeFiltre.KeyValue == "*")
                {
                    RetourneLevels.Add(DataLevel);
                }
                else
                {
                    foreach (IhmpDataNode DataNode in DataLevel.IhmpDataNodes)
                    {
                        if (DataNode.DataName == DataNodeFiltre.KeyString)
                        {
                            if (DataNode.CurrentValue == DataNodeFiltre.KeyValue)
                            {
                                if (DataNodeFiltre.DataNodeFiltre != null)
                                {
                                    // With a nested filter, the matching level itself is not
                                    // returned but the matching levels below it are; e.g. root
                                    // filter Zone=1 with child Type=A returns the Type=A levels of
                                    // the Zone=1 levels.
                                    RetourneLevels.AddRange(fExecutionFiltrage(DataLevel.DataNodeLevels, DataNodeFiltre.DataNodeFiltre));
                                }
                                else
                                {
                                    RetourneLevels.Add(DataLevel);
                                }// Fin de test DataNodeFiltre
                            }//Fin de test KeyValue                    
                        }//Fin de test KeyString
                    }
                }//Fin de TestString = "*"
            }

            return RetourneLevels;
        }

        #region Juste pour que ca compile

        /// <summary>
        /// on redefinie la hauteur
        /// </summary>
        public int ValHeight
        {
            // Setting only the height does not move the grid or the buttons; SetHeightControl
            // calls fConstruireControle for that.
            set { this.Height = value; }
        }



        #endregion

        #region calcul

        /// <summary>
        /// Calcul de la taille de la police du control
        /// </summary>
        /// <param name="HauteurControl"></param>
        /// <returns></returns>
        private Font CalculFont(int HauteurControl)
        {
            Font MaFonAEcrire;
            Single TaillePolice;
            //on change la taille de la fonte en la rapportant a la taille du control
            if (HauteurControl < 80)
                TaillePolice = (Single)(0.6 * HauteurControl + 1);
            else
                TaillePolice = (Single)(0.6 * HauteurControl + 6);
            // The size actually used is 0.30 × HauteurControl, e.g. a height of 40 gives a 12 pt
            // bold font.
            TaillePolice = (Single)(0.30 * HauteurControl);
            MaFonAEcrire = new Font("Microsoft Sans Serif", TaillePolice, FontStyle.Bold, GraphicsUnit.Point, 0);

            return MaFonAEcrire;
        }


        #endregion

        #region Méthodes pour IPropertyControl

        /// <summary>
        /// methodes GET
        /// </summary>
        public string GetLargeurControl()
        {
            // Returns the raw texts read by LoadXml, not parsed values; GetWidthControl and
            // GetHeightControl give the real size in pixels.
            return _Largeur;
        }
        public string GetHauteurControl()
        {
            return _Hauteur;
        }
        public int GetWidthControl()
        {
            return this.Width;
        }
        public int GetHeightControl()
        {
            return this.Height;
        }
        public string GetIDRowControl()
        {
            return _IDRow;
        }
        public string GetAlignXControl()
        {
            return _AlignX;
        }
        public string GetPosXControl()
        {
            return _PosX;
        }
        public string GetPosYControl()
        {
            return _PosY;
        }
        public System.Windows.Forms.Control GetControl()
        {
            return this;
        }
        public String GetNameControl()
        {
            // Always empty; the news name is given by getName.
            return "";
        }
        /// <summary>
        /// methodes SET
        /// </summary>
        public void SetHeightControl(int valeur)
        {
            // Each size change lays out the grid and the buttons again from the frame's new size.
            ValHeight = valeur;
            fConstruireControle();
        }
        public void SetWidthControl(int valeur)
        {
            this.Width = valeur;
            fConstruireControle();
        }
        public void SetLocationControl(Point p)
        {
            // Moving the control does not change its size, so no new layout is needed.
            this.Location = p;
        }
        public void SetPosZ()
        {
            this.BringToFront();
        }
        #endregion

        /// <summary>
        /// Methode qui permet de dessiner le control
        /// </summary>
        private void fConstruireControle()
        {
            // Lays out the content from the current size: the grid fills the frame except for a
            // 45-pixel band below, where the two buttons sit side by side.
            int IntHMoy;

            //on recupere la hauteur moyenne du control
            IntHMoy = this.Width / 9;

            //on ajuste le control
            this.Width = this.Width;

            //on ajuste l'apparence du Datagrid
            _DG.Height = _GB.Height - 45;
            _DG.Location = new Point(5, 17);
            _DG.Width = _GB.Width - 10;

            // The unit is a ninth of the width; e.g. a width of 450 gives 50, so each button is
            // 150 pixels wide.
            _UndoButton.Width = _SaveButton.Width = 3 * IntHMoy;
            _UndoButton.Height = _SaveButton.Height = 20;
            // With the unit 50, undo starts at x = 50 and save at x = 250, both 2 pixels below the
            // grid.
            _UndoButton.Location = new Point(IntHMoy, _DG.Location.Y + _DG.Height + 2);
            _SaveButton.Location = new Point(5 * IntHMoy, _DG.Location.Y + _DG.Height + 2);
        }

        #endregion

        #region Interfaces IControlApiOwnerCtrl et INews

        //Interface IControlApiOwnerCtrl car pas derivé de control
        public IControlApi GetControlApi()
        { return this; }
        //Interface INews
        public string getName()
        {
            // The mailbox uses this name to find the control, so it should be unique within a
            // screen.
            return _NewsName;
        }
        public bool getNewsEnabled()
        { return true; }
        public object getObject()
        { return this; }
        //Fin Interface INews
        public void SetUpdateNews()
        {
            // Raises the news event; with no subscriber this throws, since there is no null check.
            UpdateNews(this);
        }
        #endregion

        #region Events
        //Events News
        //declaration d'un évènement de MAJ des NEWS
        public event EventObjectChanged UpdateNews;
        #endregion
    }
}
