/*
 * A tree node with a name, an icon, expanded and selected flags, and child nodes. Selecting or
 * clearing a node pushes that value down to all its descendants. Any change to the name or the
 * child list rebuilds a label such as "Name (3)".
 */
using DocumentOprations.ViewModels;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;

namespace Document_Viewer.Models
{
    public class SourceNode : ViewModelBase
    {
        private string _name = string.Empty;
        private string _displayNameWithCount = string.Empty;
        private string _iconPath = "/Assets/folder.png";
        private bool _isExpanded = true;
        private bool _isSelected;
        private ObservableCollection<SourceNode> _children = new ObservableCollection<SourceNode>();

        /// <summary>
        /// Subscribes to the initial child collection so that adds and removes update the count
        /// label.
        /// </summary>
        public SourceNode()
        {
            _children.CollectionChanged += Children_CollectionChanged;
        }

        public string Name
        {
            get => _name;
            set
            {
                if (SetProperty(ref _name, value))
                {
                    UpdateDisplayName();
                }
            }
        }

        public string DisplayNameWithCount
        {
            // Falls back to Name when the built label is null or empty.
            get => string.IsNullOrEmpty(_displayNameWithCount) ? Name : _displayNameWithCount;
            set => SetProperty(ref _displayNameWithCount, value);
        }

        public string IconPath
        {
            get => _iconPath;
            set => SetProperty(ref _iconPath, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Propagation runs only when SetProperty returns true. Each child's setter repeats
                // it, so the value reaches every level below.
                if (SetProperty(ref _isSelected, value))
                {
                    foreach (var child in Children)
                    {
                        child.IsSelected = value; // ✅ Propagate to children
                    }
                }
            }
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        public ObservableCollection<SourceNode> Children
        {
            get => _children;
            set
            {
                // The old collection is detached first so its later changes can't touch this
                // node's label; the new one is attached after the swap.
                _children.CollectionChanged -= Children_CollectionChanged;
                SetProperty(ref _children, value);
                _children.CollectionChanged += Children_CollectionChanged;
                UpdateDisplayName();
            }
        }

        private void Children_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateDisplayName();
        }

        /// <summary>
        /// Called after Name changes, after every child add or remove, and after the child
        /// collection is replaced.
        /// </summary>
        private void UpdateDisplayName()
        {
            // ✅ Show the children count next to the name
            if (Children.Count > 0)
            {
                // Example: Name "Reports" with 3 children gives "Reports (3)"; with no children
                // the label is just "Reports".
                DisplayNameWithCount = $"{Name} ({Children.Count})";
            }
            else
            {
                DisplayNameWithCount = Name;
            }
        }
    }
}
