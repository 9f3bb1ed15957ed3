// Stand-in for the shell's models (Brimerel.MIP.UI.App.WpfUI.Common.Models).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.UI.App.WpfUI.Common.ViewModels;

namespace Brimerel.MIP.UI.App.WpfUI.Common.Models
{
    public class RangeHandlingObservableCollection<T> : ObservableCollection<T>
    {
    }

    /// <summary>A node of the session tree: a folder, whose child nodes are its sessions, or a session.</summary>
    public class DirectoryData
    {
        public DirectoryData(IDirectoryDataViewModel viewModel)
        {
            Childs = new ObservableCollection<DirectoryData>();
        }

        public DirectoryData(Guid id, string name, IDirectoryDataViewModel viewModel, IEnumerable<Session> sessions, bool isTrashFolder, bool isDirectory = true)
            : this(viewModel)
        {
            Id = id;
            Name = name;
            Directory = name;
            IsTrashFolder = isTrashFolder;
            IsDirectory = isDirectory;
            foreach (Session session in sessions)
            {
                Childs.Add(new DirectoryData(viewModel) { Id = session.Id, ParentId = id, Name = session.Name, Directory = session.Name });
            }
        }

        public ObservableCollection<DirectoryData> Childs { get; private set; }

        public string Directory { get; set; }

        public Guid Id { get; set; }

        public Guid ParentId { get; set; }

        public string Name { get; set; }

        public bool IsDirectory { get; set; }

        public bool IsOnline { get; set; }

        public bool IsTrashFolder { get; set; }

        public bool IsDeleted { get; set; }
    }
}
