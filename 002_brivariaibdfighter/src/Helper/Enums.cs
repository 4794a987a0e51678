using System;
namespace brivaria.ibdfighter.Helper
{

    /// <summary>
    /// Enum for palette
    /// </summary>
	public enum HomePageIconMode
	{
		Grey,
		Color,
		FadeOut,
		FadeIn
	}

    /// <summary>
    /// Enum for Analysis
    /// </summary>
	public enum AnalysisMode
	{
		Statistics,
		Observations
	}

    /// <summary>
    /// Event categories
    /// </summary>
    public enum Category
    {
        /// <summary>
        /// The first member is 0, so a value missing from saved JSON comes back as nothing.
        /// </summary>
        nothing,
        toilet,
        stress,
        symptom,
        food,
        drink,
        drugs,
        cigarette,
        sleep,
        weight,
        sport,
        mood,
        relax,
        /// <summary>
        /// Marks the end of the list; inserting members before it shifts every later number, and
        /// values stored as numbers in JSON would then read back as another category.
        /// </summary>
        last
    }

    /// <summary>
    /// Event types
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// Value 0 is the default in AppContext for every category until the user picks one.
        /// </summary>
        nothing,
        unrelated,
        related
    }

    /// <summary>
    /// Food page mode
    /// </summary>
    public enum FoodPageMode
    {
        Nothing,
        NewEntry,
        CustomEntry
    }

    /// <summary>
    /// Toaster Type
    /// </summary>
    public enum ToasterType
    {
        /// <summary>
        /// Explicit numbers keep stored or received values stable if members are reordered.
        /// </summary>
        observation = 1,
        statistics = 2,
        general = 3
    }

    /// <summary>
    /// App Units
    /// </summary>
    public enum Units
    {
        Metric,
        Imperial
    }
}
