using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalneza.FrontEnd.Utils
{
    public static class Algorithms
    {
        /// <summary>
        /// Возвращает пересечение коллекций - только для ICollection.
        /// 
        /// 1. Вернет массив, не размерность которого определяется по 1-й коллекции
        /// 2. Дубликаты будут удалены
        /// 3. Нулевые коллекции считаются пустыми
        /// </summary>
        public static T[] Intersection<T>(this ICollection<T> collection1, ICollection<T> collection2)
        {
            List<T> res = new List<T>();

            if (collection1 == null || collection2 == null)
                return res.ToArray();

            foreach (T t in collection1)
            {
                // The res check drops repeats and keeps the first-seen order of collection1, e.g.
                // {1,2,2,3} and {2,3,4} give [2,3].
                if (!res.Contains(t) && collection2.Contains(t))
                {
                    res.Add(t);
                }
            }

            return res.ToArray();
        }

        /// <summary>
        /// 1. Нулевые коллекции считаются пустыми
        /// 2. Дубликаты удаляются
        /// </summary>
        public static T[] Union<T>(IEnumerable<T> collection1, IEnumerable<T> collection2)
        {
            // Items of collection1 come first, then unseen items of collection2, e.g. {1,1,2} and
            // {2,3} give [1,2,3].
            List<T> res = new List<T>();

            if (collection1 != null)
                foreach (T t in collection1)
                {
                    if (!res.Contains(t))
                    {
                        res.Add(t);
                    }
                }

            if (collection2 != null)
                foreach (T t in collection2)
                {
                    if (!res.Contains(t))
                    {
                        res.Add(t);
                    }
                }

            return res.ToArray();
        }

        /// <summary>
        /// A null collection1 gives an empty array and a null collection2 removes nothing; repeats
        /// are dropped, e.g. {1,2,2,3} minus {2} gives [1,3].
        /// </summary>
        public static T[] Subtraction<T>(this ICollection<T> collection1, ICollection<T> collection2)
        {
            List<T> res = new List<T>();

            if (collection1 != null)
                foreach (T t in collection1)
                {
                    if (!res.Contains(t))
                    {
                        bool exists = false;
                        if (collection2 != null)
                            if (collection2.Contains(t))
                                exists = true;

                        if (!exists)
                            res.Add(t);
                    }
                }

            return res.ToArray();
        }


        /// <summary>
        /// Возвращает дельту элементов, которые существуют только в одной из коллекций
        /// </summary>
        public static T[] Difference<T>(ICollection<T> collection1, ICollection<T> collection2)
        {
            // Items only in collection1 come first, then those only in collection2, e.g. {1,2,3}
            // and {3,4} give [1,2,4].
            var res = new List<T>();
            if (collection1 != null)
            {
                foreach (var t in collection1)
                {
                    if (!res.Contains(t))
                    {
                        if (collection2 == null || !collection2.Contains(t))
                            res.Add(t);
                    }
                }
            }
            if (collection2 != null)
            {
                foreach (var t in collection2)
                {
                    if (!res.Contains(t))
                    {
                        if (collection1 == null || !collection1.Contains(t))
                            res.Add(t);
                    }
                }
            }

            return res.ToArray();
        }

        /// <summary>
        /// Возвращает коллекцию со всеми элементами исходной за вычетом дубликатов
        /// </summary>
        /// <returns>Если передана null-коллекция, возвращает null</returns>
        public static T[] Clean<T>(ICollection<T> collection)
        {
            // Unlike the other set methods, null input gives null here, not an empty array.
            if (collection == null)
                return null;

            var res = new List<T>();

            foreach (var t in collection)
            {
                if (!res.Contains(t))
                    res.Add(t);
            }

            return res.ToArray();
        }

        /// <summary>
        /// Обновляет коллекцию collection1 объектами из коллекции collection2
        /// Так себе медот, зависит от правильной реализации метода Equals.
        /// Как работает:
        /// если объект с старым состоянием найден в новой коллекции - возвращается объект из новой коллекции
        /// иначе - объект из старой
        /// </summary>
        public static ICollection<T> UpdateWith<T>(ICollection<T> collection1, ICollection<T> collection2) where T : class, IComparable<T>
        {
            // In these cases the same collection1 instance is returned, not a copy; otherwise the
            // result is a new list.
            if (collection1 == null || collection2 == null || collection1.Count == 0 || collection2.Count == 0)
                return collection1;

            var res = new List<T>(collection1.Count);

            foreach (T item in collection1)
            {
                // The result keeps the count and order of collection1. Only the first equal item
                // of collection2 is used.
                var found = collection2.FirstOrDefault(obj => obj.Equals(item)) ?? item;

                res.Add(found);
            }

            return res;
        }

        public static bool ArrayEquals<T>(this IList<T> array1, IList<T> array2)
        {
            // Reference equality, so two nulls count as equal.
            if (array1 == array2)
                return true;

            if (array1 == null || array2 == null || array1.Count != array2.Count)
                return false;

            // Items are compared by position with object.Equals, so two null items match.
            return !array1
                .Where((t, i) => !Equals(t, array2[i]))
                .Any();
        }

        public static bool DictionaryEquals<T1, T2>(IDictionary<T1, T2> dictionary1, IDictionary<T1, T2> dictionary2)
        {
            if (dictionary1 == dictionary2)
                return true;

            if (dictionary1 == null || dictionary2 == null || dictionary1.Count != dictionary2.Count)
                return false;

            // Each key and value pair must be in dictionary2; with equal counts, this means both
            // hold the same pairs.
            return dictionary1.All(dictionary2.Contains);
        }

        public delegate bool Predicate2<in T>(T obj1, T obj2);

        /// <summary>
        /// Сравнивает коллекции коллекции и возвращает совпадают ли они.
        /// Коллекции не заботиться о порядке элементов.
        /// Считает одинаковыми.
        /// Пустую и null коллекции.
        /// </summary>
        /// <param name="equivalent">Функция для сравнения элементов коллекции</param>
        public static bool AreEquivalent<T>(ICollection<T> list1, ICollection<T> list2, Predicate2<T> equivalent) where T : class
        {
            // Null and empty lists count as equal; a null list against a non-empty list gives false.
            if ((list1 == null || list1.Count == 0) && (list2 == null || list2.Count == 0)) return true;
            if (list1 == null || list2 == null || equivalent == null) return false;
            // Repeats are not counted, so {a,a,b} and {a,b} count as equivalent. The item from
            // list1 is always the first argument.
            if (list2.Any(t => !list1.Any(t2 => equivalent(t2, t)))) return false;
            return list1.All(t => list2.Any(t2 => equivalent(t2, t)));
        }

        /// <summary>
        /// As the overload above, with items compared by Equals; usable as an extension.
        /// </summary>
        public static bool AreEquivalent<T>(this ICollection<T> list1, ICollection<T> list2)
        {
            if (list1 == null && list2 == null) return true;
            if (list1 == null || list2 == null) return false;
            return list2.All(list1.Contains) && list1.All(list2.Contains);
        }

        public static int Min(params int[] values)
        {
            if (values == null)
                throw new ArgumentNullException("values");

            if (values.Length == 0)
                throw new ArgumentException("Array length must be greater than zero", "values");

            int res = values[0];

            for (int i = 1; i < values.Length; i++)
            {
                if (values[i] < res)
                    res = values[i];
            }

            return res;
        }

        public static int Max(params int[] values)
        {
            if (values == null)
                throw new ArgumentNullException("values");

            if (values.Length == 0)
                throw new ArgumentException("Array lenght must be greater than zero", "values");

            int res = values[0];

            for (int i = 1; i < values.Length; i++)
            {
                if (values[i] > res)
                    res = values[i];
            }

            return res;
        }

        /// <summary>
        /// Метод "исключает" элемент из массива.
        /// Без остальных изменений в порядке элементов
        /// </summary>
        public static T[] Exclude<T>(T[] source, T exclusion)
        {
            var comparer = System.Collections.Generic.EqualityComparer<T>.Default;

            // Every equal item is removed, not just the first, and a new array is always returned.
            var list = new List<T>(source);
            list.RemoveAll(item => comparer.Equals(item, exclusion));

            return list.ToArray();
        }

    }
}
