
/*
 * Declares four empty subclasses of PlatformWheelFiltersViewModelBase, giving four distinct types
 * that share identical inherited behavior.
 */
namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels;

/// <summary>
/// None of these classes adds members, so any behavior change goes in the base class and affects
/// all four.
/// </summary>
public class PlatformWheel1FiltersViewModel : PlatformWheelFiltersViewModelBase { }
public class PlatformWheel2FiltersViewModel : PlatformWheelFiltersViewModelBase { }
public class PlatformWheel3FiltersViewModel : PlatformWheelFiltersViewModelBase { }
public class PlatformWheel4FiltersViewModel : PlatformWheelFiltersViewModelBase { }
