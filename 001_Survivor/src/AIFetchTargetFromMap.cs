/*
 * Behaviour-tree task that picks a character for the AI to trace from the units of a given map and
 * stores it through SetTracingTarget. DoStart walks every map unit once. It keeps only Actionable
 * units whose tile holds a character that can be traced and that carries one of the tags when
 * filters are set. It then chooses among those units by the fetch priority, succeeding when a
 * target is set and failing when no unit passes the filters.
 */
using UnityEngine;

namespace Survivor
{
    public class AIFetchTargetFromMap : AITask
    {
        MapBase map;
        string[] tagFilters;
        /// <summary>
        /// Defaults to OriginTarget in the constructor that does not take it.
        /// </summary>
        PriorityOfFetch priorityOfFetch;

        public AIFetchTargetFromMap(AIBehaviourBase aiBeha, MapBase map, params string[] tagFilters) : base("AIFetchTargetFromMap", aiBeha)
        {
            this.map = map;
            this.tagFilters = tagFilters;
            this.priorityOfFetch = PriorityOfFetch.OriginTarget;
        }

        public AIFetchTargetFromMap(AIBehaviourBase aiBeha, MapBase map, PriorityOfFetch priorityOfFetch, params string[] tagFilters) : base("AIFetchTargetFromMap", aiBeha)
        {
            this.map = map;
            this.priorityOfFetch = priorityOfFetch;
            this.tagFilters = tagFilters;
        }

        protected override void DoStart()
        {
            // Captured before the loop so the OriginTarget case can recognise the target held
            // before this run.
            ITraceable lastLockTarget = aiBeha.tracingTarget;
            CharacterBase characterBase = aiBeha.characterBase;

            ITraceable fetchTarget = null;
            // Only read once fetchTarget is set; the null test below lets the first candidate win
            // whatever this zero is.
            int fetchTargetDist = 0;
            foreach (var mapUnit in map)
            {
                if (!mapUnit.HasUnitType(MapUnitType.Actionable)) { continue; }

                TileUnit tile = mapUnit.tile;
                if (tile == null) { continue; }

                ITraceable traceable = tile.charaBase;
                if (traceable == null || !traceable.canTrace) { continue; }

                // Calling with no tags gives an empty params array rather than null, so this block
                // is skipped only when null is passed explicitly.
                if (tagFilters != null)
                {
                    CharacterBase chara = tile.charaBase;
                    if (!chara.IsIncludeTags(tagFilters)) { continue; }
                }

                switch (priorityOfFetch)
                {
                    // Stops at the first candidate equal to the previous target and keeps it; if
                    // none matches, fetchTarget ends as the last candidate visited, and that one
                    // becomes the new target.
                    case PriorityOfFetch.OriginTarget:
                        {
                            fetchTarget = traceable;
                            if (fetchTarget == lastLockTarget)
                            {
                                aiBeha.SetTracingTarget(fetchTarget);
                                Stopped(true);
                                return;
                            }
                        }
                        continue;

                    // Keeps the candidate with the smallest hex distance from this character's
                    // tile; the strict less-than keeps the earlier unit on ties, e.g. distances 3,
                    // 2, 2 pick the second unit.
                    case PriorityOfFetch.Closest:
                        {
                            int dist = characterBase.locationTile.GetHexDistance(tile);
                            if (fetchTarget == null || dist < fetchTargetDist)
                            {
                                fetchTarget = traceable;
                                fetchTargetDist = dist;
                            }
                        }
                        continue;
                }
            }

            if (fetchTarget != null)
            {
                aiBeha.SetTracingTarget(fetchTarget);
                Stopped(true);
                return;
            }

            Stopped(false);
        }

        protected override void DoStop()
        {
            Stopped(true);
        }
    }
}
