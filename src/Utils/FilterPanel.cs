using System.Windows.Forms;
using System;
using System.Linq;
using System.Collections.Generic;
using DBMapper;
using System.Reflection;
using System.Data;

namespace Utils {
   /// <summary>
   /// Base for filter panels: Create builds the UI, IsValid decides per item, Query builds the DB
   /// query when filtering is done there.
   /// </summary>
   public abstract class FilterPanel<T> : IFilterPanel where T : new() {
      public abstract Panel Create();

      //
      // ApplyOnDB: Should changing the filter set should be applied on DB level.
      //            This is for performance, so for some conditions you see you can do
      //            it you want to achive it (for example live search).
      //            If that option is off then the class doesn't do anything when
      //            print is clicked and only calls the event that you do the refreshing
      //            the way you do normally (aka not applying the filter).
      //
      public bool ApplyOnDB {
         get { return ApplyOnDB_; }
         set { ApplyOnDB_ = value; }
      }
      bool ApplyOnDB_ = false;

      //
      // RefreshOnChange: When true, the filter panel will raise the filter event
      //                  whenever there is a change made in the bottom panel
      //
      public bool RefreshOnChange {
         get { return RefreshOnChange_; }
         set { RefreshOnChange_ = value; }
      }
      bool RefreshOnChange_ = false;

      //
      // OnFilter: Filter event, whenever the filter is applied this event
      //           is raised. Usually panels raise this event in response to
      //           UI components (such as Visible CheckBox etc.).
      //
      event FilterPanelEvent OnFilter_;
      public event FilterPanelEvent OnFilter {
         add { OnFilter_ += value; }
         remove { OnFilter_ -= value; }
      }

      /// <summary>
      /// Live refresh on edits only fires when RefreshOnChange is set; explicit actions use
      /// RaiseOnFilter directly.
      /// </summary>
      protected void RaiseOnChange() {
         if ( RefreshOnChange ) RaiseOnFilter();
      }
      protected void RaiseOnFilter() {
         if ( OnFilter_ != null ) OnFilter_();
      }

      //
      // Validate: When set, if the DB filter is not applied, then this function
      //           will be called, the individual objects will be passed through
      //           it to determine if they should be visible or not.
      //
      public delegate bool ValidateMethod( T item );
      public ValidateMethod Validate {
         get { return Validate_; }
         set { Validate_ = value; }
      }
      ValidateMethod Validate_ = null;

      public virtual bool IsValid( T item ) {
         // With no Validate delegate every item passes.
         return Validate == null ? true : Validate( item );
      }

      //
      // CreateQuery: Uses this to create the query instead of the default 'new SQLQuery<T>'
      //
      public delegate SQLQuery<T> CreateQueryMethod();
      public CreateQueryMethod CreateQuery {
         get { return CreateQuery_; }
         set { CreateQuery_ = value; }
      }
      CreateQueryMethod CreateQuery_;

      public virtual SQLQuery<T> Query() {
         // Falls back to an unfiltered new SQLQuery<T> when no CreateQuery delegate is set.
         return CreateQuery == null ? new SQLQuery<T>() : CreateQuery();
      }
   }

   public class TextSearchFilterPanel<T> : FilterPanel<T> where T : new() {
      TextBox txtSearch;
      protected string Search {
         get {
            // Trimmed and upper-cased so matching ignores case and surrounding spaces.
            return txtSearch.Text.Trim().ToUpper();
         }
      }
      string phoneClearSearch_ = null;
      protected string phoneClearSearch {
         get {
            // Cached until the search text changes.
            return phoneClearSearch_ ?? ( phoneClearSearch_ = phoneClear( Search ) );
         }
      }
      protected string phoneClear( string phone ) {
         // Strips dashes and brackets, so "(555) 12-34" becomes "555 1234"; null and empty come
         // back unchanged.
         return string.IsNullOrEmpty( phone ) ? phone : phone.Replace( "-", "" ).Replace( "(", "" ).Replace( ")", "" );
      }

      public override Panel Create() {
         var panel = new TableLayoutPanel();
         txtSearch = new TextBox();
         txtSearch.Dock = DockStyle.Fill;
         panel.Controls.Add( txtSearch );
         panel.AutoSize = true;
         txtSearch.TextChanged += txtSearch_TextChanged;
         txtSearch.KeyUp += txtSearch_KeyUp;
         return panel;
      }

      private void txtSearch_KeyUp( object sender, KeyEventArgs e ) {
         // Return forces a filter even when RefreshOnChange is off.
         if ( e.KeyCode == Keys.Return ) RaiseOnFilter();
      }

      private void txtSearch_TextChanged( object sender, EventArgs e ) {
         phoneClearSearch_ = null;
         RaiseOnChange();
      }

      List<PropertyInfo> textProperties = null;
      public override bool IsValid( T item ) {
         // A Validate delegate overrides the text search entirely; an empty search or a type with
         // no string properties lets every item pass.
         return Validate != null ? Validate( item ) :
            string.IsNullOrEmpty( Search ) ? true :
               ( textProperties ?? ( textProperties = typeof( T ).GetProperties().Where( p => !p.PropertyType.IsGenericType && p.PropertyType == typeof( string ) ).ToList() ) ).Any() == false ? true :
                  textProperties.Any( p => {
                     // Null property values never match; the item passes if any string property
                     // contains the search text.
                     var s = p.GetValue( item ) as string; return s == null ? false : s.ToUpper().Contains( Search );
                  } );
      }
   }
   // DataGridView item index
   public class DataGridViewItemIndex : IDataGridItemIndex {
      Dictionary<object, DataGridViewRow> rows_ = new Dictionary<object, DataGridViewRow>();
      DataGridView grid_;
      public DataGridViewItemIndex(DataGridView grid) {
         grid_ = grid;
      }

      public void Insert(object item) {
         // New rows go to the top, so indices of existing rows shift by one; the dictionary keeps
         // row objects rather than indices for that reason.
         grid_.Rows.Insert(0, 1);
         grid_.Rows[0].Tag = item;
         rows_[item] = grid_.Rows[0];
      }

      public void Add(object item) {
         int rowIndex = grid_.Rows.Add();
         grid_.Rows[rowIndex].Tag = item;
         rows_[item] = grid_.Rows[rowIndex];
      }

      public void Clear() {
         rows_.Clear();
         grid_.Rows.Clear();
      }

      public int GetIndex(object item) {
         // Reads the row's current Index, so it stays right after inserts and deletes; an unknown
         // item throws KeyNotFoundException.
         return rows_[item].Index;
      }

      public object GetItem(int rowIndex) {
         return grid_.Rows[rowIndex].Tag;
      }

      public void Delete(object item) {
         // Index is taken before the map entry is removed, since GetIndex needs that entry.
         var index = GetIndex(item);
         rows_.Remove(item);
         grid_.Rows.RemoveAt(index);
      }
   }
}
