/*
 * Wraps a list of Result objects as a mutable collection and adds summary queries over their
 * IsSuccess flags. It also adds filters that select results by their Source and by their
 * InnerResult's Source. Every filter builds and returns a new ResultCollection holding the same
 * Result references and leaves this collection unchanged. The single-value filter overloads wrap
 * their arguments in one-element lists and delegate to the collection overloads. ToString uses
 * IsCompleteSuccess to choose between a one-word summary and a numbered listing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using ProtoBuf;

namespace Garvevik.Types
{
    [ProtoContract]
    [Serializable]
    public class ResultCollection : ICollection<Result>
    {
        #region Fields and Constructors
        /// <summary>
        /// This list is the only storage; every member reads or changes it, and its insertion order
        /// is what ToString numbers.
        /// </summary>
        private List<Result> results = new List<Result>();

        public ResultCollection()
        {

        }

        /// <summary>
        /// Starts the collection with the given result as its only entry.
        /// </summary>
        public ResultCollection( Result result )
            : this()
        {
            results.Add( result );
        }
        #endregion

        #region Properties

        public int Count
        {
            get { return results.Count; }
        }

        public bool IsReadOnly
        {
            // The collection is always writable, as the ICollection contract reports through this
            // property.
            get { return false; }
        }
        #endregion

        #region Methods

        public void Add( Result result )
        {
            results.Add( result );
        }

        /// <summary>
        /// List.AddRange throws ArgumentNullException when the collection argument is null.
        /// </summary>
        public void AddRange( IEnumerable<Result> collection )
        {
            results.AddRange( collection );
        }

        public void Clear()
        {
            results.Clear();
        }

        /// <summary>
        /// Contains and Remove match entries through the list's default equality comparer, which
        /// uses Result's own equality.
        /// </summary>
        public bool Contains( Result item )
        {
            return results.Contains( item );
        }

        public void CopyTo( Result[] array, int arrayIndex )
        {
            results.CopyTo( array, arrayIndex );
        }

        public bool Remove( Result item )
        {
            return results.Remove( item );
        }

        // returns true if the collection is empty or there are any results that are completely successful
        public bool IsSuccessPresent()
        {
            // An empty collection counts as containing a success; with one success and one failure
            // this also returns true.
            if( results.Count == 0 )
            {
                return true;
            }

            foreach( Result result in results )
            {
                if( result.IsSuccess )
                {
                    return true;
                }
            }

            return false;
        }

        // returns true if any completely unsuccessful results are in this collection
        public bool IsFailurePresent()
        {
            // An empty collection gives false; with one success and one failure this returns true,
            // as IsSuccessPresent does.
            foreach( Result result in results )
            {
                if( false == result.IsSuccess )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true when no entry fails, so it is also true for an empty collection.
        /// </summary>
        public bool IsCompleteSuccess()
        {
            foreach( Result result in results )
            {
                if( false == result.IsSuccess )
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true when no entry succeeds, so an empty collection counts as both a complete
        /// success and a total failure.
        /// </summary>
        public bool IsTotalFailure()
        {
            foreach( Result result in results )
            {
                if( result.IsSuccess )
                {
                    return false;
                }
            }

            return true;
        }

        public override string ToString()
        {
            // An empty collection gives "No result" and an all-success collection gives "Success";
            // otherwise every entry, successes included, is written as its index, a colon and its
            // text, with nothing between entries, such as "0: ...1: ...".
            if( results.Count > 0 )
            {
                if( IsCompleteSuccess() )
                {
                    return "Success";
                }
                else
                {
                    StringBuilder str = new StringBuilder();

                    for( int i = 0; i < results.Count; i++ )
                    {
                        str.AppendFormat( "{0}: {1}", i, results[ i ].ToString() );
                    }
                    return str.ToString();
                }
            }
            else
            {
                return "No result";
            }

        }
        #endregion

        #region IEnumerable implementation
        public IEnumerator<Result> GetEnumerator()
        {
            // Changing the collection while this enumerator is in use makes the list enumerator
            // throw on its next step.
            return results.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return results.GetEnumerator();
        }
        #endregion

        #region Filters
        // keep only the source result codes in the resultFilter
        public ResultCollection Filter( ResultSource source )
        {
            // The single source is wrapped in a one-element list so the collection overload does
            // the filtering.
            ICollection<ResultSource> resultFilter = new List<ResultSource>();
            resultFilter.Add( source );
            return Filter( resultFilter );
        }

        // keep only the source result codes in the resultFilter
        public ResultCollection Filter( ICollection<ResultSource> source )
        {
            ResultCollection newResults = new ResultCollection();

            // A null or empty filter keeps nothing and returns an empty collection; FilterOut does
            // the opposite, keeping everything for a null filter.
            if( source == null || source.Count == 0 )
            {
                return newResults;
            }

            foreach( Result result in results )
            {
                if( source.Contains( result.Source ) )
                {
                    newResults.Add( result );
                }
            }

            return newResults;
        }

        // keep source result codes matching at least one of the resultFilter
        // AND their inner result code also matching the innerResultFilter
        public ResultCollection Filter( ResultSource sourceFilter, ResultSource innerSourceFilter )
        {
            ICollection<ResultSource> resultFilter = new List<ResultSource>();
            resultFilter.Add( sourceFilter );

            ICollection<ResultSource> innerResultFilter = new List<ResultSource>();
            innerResultFilter.Add( innerSourceFilter );

            return Filter( resultFilter, innerResultFilter );
        }

        // keep source result codes matching at least one of the resultFilter
        // AND their inner result code also matching the innerResultFilter
        public ResultCollection Filter( ICollection<ResultSource> sourceFilter, ICollection<ResultSource> innerSourceFilter )
        {
            ResultCollection newResults = new ResultCollection();

            // If either filter is null or empty, nothing is kept.
            if( sourceFilter == null || sourceFilter.Count == 0 || innerSourceFilter == null || innerSourceFilter.Count == 0 )
            {
                return newResults;
            }

            foreach( Result result in results )
            {
                // A result is kept only when its own source is listed, it has an InnerResult, and
                // that inner result's source is also listed; a result without an inner result is
                // always dropped.
                if( sourceFilter.Contains( result.Source ) &&
                    result.InnerResult != null &&
                    innerSourceFilter.Contains( result.InnerResult.Source ) )
                {
                    newResults.Add( result );
                }
            }

            return newResults;
        }

        // remove the source result codes in the filter
        public ResultCollection FilterOut( ResultSource filter )
        {
            ICollection<ResultSource> resultFilter = new List<ResultSource>();
            resultFilter.Add( filter );
            return FilterOut( resultFilter );
        }

        // remove the source result codes in the filter
        public ResultCollection FilterOut( ICollection<ResultSource> filter )
        {
            ResultCollection newResults = new ResultCollection();

            foreach( Result result in results )
            {
                // A null filter keeps every result, and so does an empty one, because Contains
                // never matches.
                if( ( filter == null ) || ( !filter.Contains( result.Source ) ) )
                {
                    newResults.Add( result );
                }
            }

            return newResults;
        }

        // remove source result codes matching at least one of the sourceFilter
        // unless they have an inner result code not matching the innerSourceFilter
        public ResultCollection FilterOut( ResultSource sourceFilter, ResultSource innerSourceFilter )
        {
            ICollection<ResultSource> resultFilter = new List<ResultSource>();
            resultFilter.Add( sourceFilter );

            ICollection<ResultSource> innerResultFilter = new List<ResultSource>();
            innerResultFilter.Add( innerSourceFilter );

            return FilterOut( resultFilter, innerResultFilter );
        }

        // remove source result codes matching at least one of the sourceFilter
        // unless they have an inner result code not matching the innerSourceFilter
        public ResultCollection FilterOut( ICollection<ResultSource> sourceFilter, ICollection<ResultSource> innerSourceFilter )
        {
            ResultCollection newResults = new ResultCollection();

            foreach( Result result in results )
            {
                // A result is removed only when both filters are non-null, its source is listed,
                // and it either has no InnerResult or its inner source is listed. For example,
                // with sourceFilter {A} and innerSourceFilter {B}: source A with inner B is
                // removed, source A with no inner result is removed, source A with inner C is
                // kept, and source C is kept.
                if( ( sourceFilter == null ) ||
                    !sourceFilter.Contains( result.Source ) ||
                    ( innerSourceFilter == null ) ||
                    ( result.InnerResult != null && !innerSourceFilter.Contains( result.InnerResult.Source ) ) )
                {
                    newResults.Add( result );
                }
            }

            return newResults;
        }
        #endregion

    }
}
