/*
 * Symptom reference list table; every column comes from BaseReferenceList.
 */
using SQLite;

namespace brivaria.ibdfighter
{
    public class list_symptom : BaseReferenceList
    {
    }
}
