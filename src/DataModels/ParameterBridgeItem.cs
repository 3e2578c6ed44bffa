/*
 * One row of a parameter-mapping list: it holds the category choices and selections, and its
 * commands duplicate or delete rows in App.CurrentDoc.ParamModel.ParamBridgeCollection. Choosing a
 * category loads that category's parameter items and passes them to RefreshTargetParams, unless
 * App.IsRefreshing is set. Cloning deep-copies every list and copies the flags. It then reselects
 * each choice by Name in the copies, with App.IsRefreshing held true so the category reselect does
 * not trigger a target-parameter refresh.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;
using AppServices;
using DataFactory;
using RvRoomLink.ViewModels;

namespace RvRoomLink.DataModels;

[Obfuscation(Exclude = true)]
public class ParameterBridgeItem : BaseParameterBridge
{
	private ObservableCollection<CatItem> _catCollection;

	private CatItem _selectedCat;

	private bool _distributeValue;

	private bool _recordElementCount;

	private SourceParamItem _selectedElemCountParam;

	public ObservableCollection<CatItem> CatCollection
	{
		get
		{
			return _catCollection;
		}
		set
		{
			if (value != _catCollection)
			{
				_catCollection = value;
				OnPropertyChanged(nameof(CatCollection));
			}
		}
	}

	public CatItem SelectedCat
	{
		get
		{
			return _selectedCat;
		}
		set
		{
			if (_selectedCat != value)
			{
				_selectedCat = value;
				// A null selection or a refresh in progress skips the load, but the change is
				// still announced.
				if (_selectedCat != null && !App.IsRefreshing)
				{
					List<TargetParamItem> list = RoomLinkExtensions.GetCategoryParamItems(_selectedCat);
					RefreshTargetParams(list);
				}
				OnPropertyChanged(nameof(SelectedCat));
			}
		}
	}

	public bool DistributeValue
	{
		get
		{
			return _distributeValue;
		}
		set
		{
			// This setter and the two below notify on every assignment, even when the value is
			// unchanged.
			_distributeValue = value;
			OnPropertyChanged(nameof(DistributeValue));
		}
	}

	public bool RecordElementCount
	{
		get
		{
			return _recordElementCount;
		}
		set
		{
			_recordElementCount = value;
			OnPropertyChanged(nameof(RecordElementCount));
		}
	}

	public SourceParamItem SelectedElemCountParam
	{
		get
		{
			return _selectedElemCountParam;
		}
		set
		{
			_selectedElemCountParam = value;
			OnPropertyChanged(nameof(SelectedElemCountParam));
		}
	}

	/// <summary>
	/// [XmlIgnore] keeps XmlSerializer from writing or reading the commands.
	/// </summary>
	[XmlIgnore]
	public ICommand DuplicateCommand { get; set; }

	[XmlIgnore]
	public ICommand DeleteCommand { get; set; }

	public ParameterBridgeItem(ObservableCollection<CatItem> catData)
	{
		CatCollection = catData;
		// Both commands can always execute, and the row they act on is the command parameter, not
		// necessarily this instance.
		DuplicateCommand = new RelayCommand(delegate(object a)
		{
			DuplicateParameterBridge(a);
		}, (object o) => true);
		DeleteCommand = new RelayCommand(delegate(object a)
		{
			DeleteParameterBridge(a);
		}, (object o) => true);
	}

	/// <summary>
	/// Leaves CatCollection and both commands null, since only the other constructor sets them.
	/// </summary>
	public ParameterBridgeItem()
	{
	}

	/// <summary>
	/// With nothing selected, picks the placeholder from this row's own SourceParams. Otherwise it
	/// looks up the same name in roomParams: a selection named Area stays selected only if
	/// roomParams has an Area item, else it becomes null.
	/// </summary>
	public void UpdateElemCountParams(List<SourceParamItem> roomParams)
	{
		string elemParamName = SelectedElemCountParam?.Name;
		if (elemParamName == null)
		{
			SelectedElemCountParam = SourceParams.FirstOrDefault((SourceParamItem x) => x.IsPlaceholder);
			return;
		}
		SelectedElemCountParam = roomParams.FirstOrDefault((SourceParamItem x) => x.Name == elemParamName);
	}

	[Obfuscation(Exclude = false)]
	public void DeleteParameterBridge(object a)
	{
		// The last remaining row is never removed, and this count check runs before the parameter
		// is inspected.
		if (App.CurrentDoc.ParamModel.ParamBridgeCollection.Count == 1)
		{
			MessageBox.Show(UiText.LastRowMessage(), UiText.DeleteRowCaption(), MessageBoxButton.OK, MessageBoxImage.Exclamation);
		}
		else
		{
			if (!(a is ParameterBridgeItem parameterBridgeItem))
			{
				return;
			}
			App.CurrentDoc.ParamModel.ParamBridgeCollection.Remove(parameterBridgeItem);
		}
	}

	[Obfuscation(Exclude = false)]
	public void DuplicateParameterBridge(object a)
	{
		ParamViewModel ParamModel = App.CurrentDoc.ParamModel;
		if (!(a is ParameterBridgeItem parameterBridgeItem))
		{
			return;
		}
		// IndexOf plus one puts the copy right after the original: an original at 2 gives the copy
		// index 3. An item that is not found gives -1, so its copy lands at 0.
		int curIdx = ParamModel.ParamBridgeCollection.IndexOf(parameterBridgeItem) + 1;
		ParameterBridgeItem itemToInsert = CloneParameterBridge(parameterBridgeItem);
		ParamModel.ParamBridgeCollection.Insert(curIdx, itemToInsert);
		// Listeners receive the new row's index.
		ParamModel.IndexChanged?.Invoke(curIdx);
	}

	[Obfuscation(Exclude = false)]
	private ParameterBridgeItem CloneParameterBridge(ParameterBridgeItem a)
	{
		// Set so that assigning SelectedCat below skips the target-parameter refresh.
		App.IsRefreshing = true;
		ParameterBridgeItem parameterBridgeItem = new ParameterBridgeItem(new ObservableCollection<CatItem>(ListCopier.DeepCopy(a.CatCollection.ToList())))
		{
			SourceParams = new ObservableCollection<SourceParamItem>(ListCopier.DeepCopy(a.SourceParams.ToList())),
			TargetParams = new ObservableCollection<TargetParamItem>(ListCopier.DeepCopy(a.TargetParams.ToList())),
			TargetPhases = new ObservableCollection<PhaseItem>(ListCopier.DeepCopy(a.TargetPhases.ToList())),
			IncludePreviousPhases = a.IncludePreviousPhases,
			DistributeValue = a.DistributeValue,
			OverwriteVals = a.OverwriteVals,
			UseFilters = a.UseFilters,
			RecordElementCount = a.RecordElementCount,
			Filters = new ObservableCollection<FilterItem>(ListCopier.DeepCopy(a.Filters.ToList()))
		};
		// The copies are new objects, so each selection is matched by Name, and a name missing
		// from the copy leaves that selection null.
		string catName = a.SelectedCat?.Name;
		parameterBridgeItem.SelectedCat = parameterBridgeItem.CatCollection.FirstOrDefault((CatItem x) => x.Name == catName);
		string phaseName = a.SelectedTargetPhase?.Name;
		parameterBridgeItem.SelectedTargetPhase = parameterBridgeItem.TargetPhases.FirstOrDefault((PhaseItem x) => x.Name == phaseName);
		string srcParam = a.SelectedSourceParam?.Name;
		parameterBridgeItem.SelectedSourceParam = parameterBridgeItem.SourceParams.FirstOrDefault((SourceParamItem x) => x.Name == srcParam);
		string trgParam = a.SelectedTargetParam?.Name;
		parameterBridgeItem.SelectedTargetParam = parameterBridgeItem.TargetParams.FirstOrDefault((TargetParamItem x) => x.Name == trgParam);
		string elemCountParam = a.SelectedElemCountParam?.Name;
		parameterBridgeItem.SelectedElemCountParam = parameterBridgeItem.SourceParams.FirstOrDefault((SourceParamItem x) => x.Name == elemCountParam);
		string filterName = a.SelectedFilter?.Name;
		parameterBridgeItem.SelectedFilter = parameterBridgeItem.Filters.FirstOrDefault((FilterItem x) => x.Name == filterName);
		App.IsRefreshing = false;
		return parameterBridgeItem;
	}
}
