#!/bin/sh
# Stand-in for GETA's getasearch.bat, which these machines lack: "getasearch.bat keyword max",
# the keyword's words joined by '*'. Ranks the rows of the index that make_wam.bat built by the
# words found in their searched columns, rows with more and rarer words first, and prints two
# heading lines, then at most max lines "number<TAB>weight<TAB>word1 ... word10", or "No results".
index="$(dirname "$0")/../data/Radiology/index.tsv"
echo "keyword: $1"
echo "max: $2"
results=$(awk -F'\t' -v keyword="$1" '
BEGIN { count = split(keyword, words, "*") }
{
	rows++
	line[rows] = $0
	for (k = 1; k <= count; k++)
		if (words[k] != "" && index($2, words[k])) { found[rows, k] = 1; rowsWith[k]++ }
}
END {
	for (r = 1; r <= rows; r++) {
		weight = 0
		for (k = 1; k <= count; k++)
			if ((r, k) in found) weight += log((rows + 1) / rowsWith[k])
		if (weight > 0) {
			split(line[r], field, "\t")
			sub(/^[^\t]*\t[^\t]*\t/, "", line[r])
			printf "%d\t%.4f\t%s\n", field[1], weight, line[r]
		}
	}
}' "$index" | sort -t "$(printf '\t')" -k2,2gr -k1,1n | head -n "$2")
if [ -n "$results" ]; then echo "$results"; else echo "No results"; fi
