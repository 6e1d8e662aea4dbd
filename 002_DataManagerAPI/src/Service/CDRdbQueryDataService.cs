/*
 * Reads call detail records from the CDR database, returning either all of them or those matching
 * a predicate supplied by the caller.
 */
using DataManagerAPI.Databases.CDRdb;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace DataManagerAPI.Service
{
    public class CDRdbQueryDataService
    {
        private readonly asteriskcdrdbContext AsteriskcdrdbContext;

        public CDRdbQueryDataService(asteriskcdrdbContext AsteriskcdrdbContext)
        {
            this.AsteriskcdrdbContext = AsteriskcdrdbContext;
        }

        /// <summary>
        /// Each call creates and disposes its own context, so the returned records outlive the
        /// context that loaded them. An empty list means no record matched.
        /// </summary>
        public List<Cdr> GetWhereCDRData(Expression<Func<Cdr, bool>> predicate)
        {
            List<Cdr> list = new List<Cdr>();
            using (var _context = new asteriskcdrdbContext())
            {
                list = _context.Cdr.Where(predicate).ToList();
            }
            return list;
        }

        /// <summary>
        /// Loads the whole Cdr table into memory in one query.
        /// </summary>
        public List<Cdr> GetAllCDRData()
        {
            List<Cdr> list = new List<Cdr>();
            using (var _context = new asteriskcdrdbContext())
            {
                list = _context.Cdr.ToList();
            }
            return list;
        }
    }
}
